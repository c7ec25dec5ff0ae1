/*
 * Hides the in-stage status widgets and the up/down button sprites while a screen outside a stage
 * is shown, and shows them again on release. The scene objects are found once and kept in static
 * fields that every instance shares. The constructor claims UIController through use(), and
 * releaseGameObjects gives it back through release(), so each construction should be matched by
 * one release.
 */
using UnityEngine;
using UnityEngine.UI;

namespace view
{
    public class OutOfStageStatus
    {
        /// <summary>
        /// These are static so the lookups outlive each instance. GameObject.Find skips inactive
        /// objects, so once these are hidden a new search would return null, and only the cached
        /// reference can show them again.
        /// </summary>
        private static GameObject StatusDist;
        private static GameObject StatusCoin;
        private static GameObject StatusTimer;
        private static GameObject StatusGoalCount;
        private static GameObject StatusVS;
        private static GameObject StatusBoost;
        private static SpriteRenderer UpBtnSpr;
        private static SpriteRenderer DownBtnSpr;

        public OutOfStageStatus()
        {
            if (StatusGoal == null)
                StatusGoal = GameObject.Find("/Status/Fadable/Goal");
            if (StatusDist == null)
                StatusDist = GameObject.Find("/Status/Fadable/Dist");
            if (StatusCoin == null)
                StatusCoin = GameObject.Find("/Status/Fadable/Coin");
            if (StatusTimer == null)
                StatusTimer = GameObject.Find("/Status/Fadable/Timer");
            if (StatusGoalCount == null)
                StatusGoalCount = GameObject.Find("/Status/Fadable/GoalCount");
            if (StatusVS == null)
                StatusVS = GameObject.Find("/Status/Fadable/VS");
            if (StatusBoost == null)
                StatusBoost = GameObject.Find("/Status/Fadable/Boost");
            // These two paths have no leading slash, so they can match an Interface child under
            // any parent, not only at the root. If nothing is found, GetComponent is called on
            // null and throws.
            if (UpBtnSpr == null)
                UpBtnSpr = GameObject.Find("Interface/UpBtnSpr").GetComponent<SpriteRenderer>();
            if (DownBtnSpr == null)
                DownBtnSpr = GameObject.Find("Interface/DownBtnSpr").GetComponent<SpriteRenderer>();

            StatusGoal.SetActive(false);
            StatusDist.SetActive(false);
            StatusCoin.SetActive(false);
            StatusTimer.SetActive(false);
            StatusGoalCount.SetActive(false);
            StatusVS.SetActive(false);
            StatusBoost.SetActive(false);
            UpBtnSpr.enabled = false;
            DownBtnSpr.enabled = false;

            UIController.Instance().use();
        }
        private static GameObject StatusGoal = null;

        public void releaseGameObjects()
        {
            // Gives back the UIController claim taken in the constructor, then shows everything
            // the constructor hid.
            UIController.Instance().release();

            StatusGoal.SetActive(true);
            StatusDist.SetActive(true);
            StatusCoin.SetActive(true);
            StatusTimer.SetActive(true);
            StatusGoalCount.SetActive(true);
            StatusVS.SetActive(true);
            StatusBoost.SetActive(true);
            UpBtnSpr.enabled = true;
            DownBtnSpr.enabled = true;
        }

    }
}
