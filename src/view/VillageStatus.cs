/*
 * Shows the village status panel in place of the in-stage widgets and fills it from saved player
 * data. The constructor caches the scene objects in static fields, hides the stage widgets, shows
 * the village panel, writes the high score and a play-count message, then claims UIController.
 * releaseGameObjects reverses all of that. It works on the same /Status/Fadable objects as
 * OutOfStageStatus, and each class keeps its own static cache.
 */
using UnityEngine;
using UnityEngine.UI;

namespace view {
    public class VillageStatus {
        private logic.Village _village;
        /// <summary>
        /// These are cached statically because GameObject.Find does not return inactive objects,
        /// and these objects stay hidden between uses.
        /// </summary>
        private static GameObject StatusGoal = null;
        private static GameObject StatusDist;
        private static GameObject StatusCoin;
        private static GameObject StatusTimer;
        private static GameObject StatusGoalCount;
        private static GameObject StatusVS;
        private static GameObject StatusBoost;
        private static GameObject StatusVillage;

        public VillageStatus(logic.Village village) {
            _village = village;

            if (StatusGoal == null) StatusGoal = GameObject.Find("/Status/Fadable/Goal");
            if (StatusDist == null) StatusDist = GameObject.Find("/Status/Fadable/Dist");
            if (StatusCoin == null) StatusCoin = GameObject.Find("/Status/Fadable/Coin");
            if (StatusTimer == null) StatusTimer = GameObject.Find("/Status/Fadable/Timer");
            if (StatusGoalCount == null) StatusGoalCount = GameObject.Find("/Status/Fadable/GoalCount");
            if (StatusVS == null) StatusVS = GameObject.Find("/Status/Fadable/VS");
            if (StatusBoost == null) StatusBoost = GameObject.Find("/Status/Fadable/Boost");
            if (StatusVillage == null) StatusVillage = GameObject.Find("/Status/Village");

            StatusGoal.SetActive(false);
            StatusDist.SetActive(false);
            StatusCoin.SetActive(false);
            StatusTimer.SetActive(false);
            StatusGoalCount.SetActive(false);
            StatusVS.SetActive(false);
            StatusBoost.SetActive(false);
            StatusVillage.SetActive(true);

            setupHighScore();
            setupVillageStatus();

            UIController.Instance().use();
        }
        
        /// <summary>
        /// Gives back the UIController claim, then hides the village panel and shows the stage
        /// widgets again.
        /// </summary>
        public void releaseGameObjects() {
            UIController.Instance().release();

            StatusVillage.SetActive(false);
            StatusGoal.SetActive(true);
            StatusDist.SetActive(true);
            StatusCoin.SetActive(true);
            StatusTimer.SetActive(true);
            StatusGoalCount.SetActive(true);
            StatusVS.SetActive(true);
            StatusBoost.SetActive(true);
        }

        private void setupHighScore() {
            Transform bestRecordTr = StatusVillage.transform.Find("HighScore");
            // A panel with no HighScore child is left unchanged.
            if (bestRecordTr == null) return;

            Text bestRecordText = bestRecordTr.GetComponent<Text>();
            int highScore = logic.PlayerData.getHighscore();

            // The N0 format adds group separators and no decimals, so 12345 reads 12,345 in a
            // culture that uses commas.
            bestRecordText.text = highScore.ToString("N0");
        }

        private void setupVillageStatus() {
            Transform messageTr = StatusVillage.transform.Find("Message");
            // Without a Message child, the panel keeps whatever message it already had.
            if (messageTr == null) return;

            RectTransform messageRT = messageTr.GetComponent<RectTransform>();
            Text messageText = messageTr.Find("Text").GetComponent<Text>();

            int playCount = logic.PlayerData.getTotalPlayCount();
            // These defaults are always replaced, because the branches below cover every count.
            Vector2 size = new Vector2(160, 60);
            string msg = "...";

            // With 0 plays (or a negative count) the first message shows, with 1 or 2 the second,
            // with 3 or 4 the third, and with 5 or more the last. Each message gets its own bubble
            // size to fit its text.
            if (playCount < 1) {
                size = new Vector2(400, 100);
                msg = "도와주세요!!!\n회오리를 눌러주세요.";
            }
            else if (playCount < 3) {
                size = new Vector2(520, 78);
                msg = "더 잘 하실 수 있을 것 같아요!!!";
            }
            else if (playCount < 5) {
                size = new Vector2(310, 78);
                msg = "힘내세요! 파이팅!";
            }
            else {
                size = new Vector2(140, 78);
                msg = "시작!!!";
            }

            messageRT.sizeDelta = size;
            messageText.text = msg;
        }
    }
}
