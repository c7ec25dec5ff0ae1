/*
 * The chest on the screen: like the village chest, a click opens the diamond shop (BUYDIAMONDS).
 */
using logic;
using UnityEngine;
using UnityEngine.UI;

namespace view
{
    public class StageChest
    {
        private Platform _platform;
        private GameObject _btn;

        public StageChest(Platform platform)
        {
            _platform = platform;
            // The object from setupButton is kept so releaseGameObjects can reach its Button.
            _btn = misc.ViewHelper.setupButton("/Interface/StageChest", open);
        }

        public void releaseGameObjects()
        {
            // Every click listener of the button is removed, not only open.
            _btn.GetComponent<Button>().onClick.RemoveAllListeners();
        }

        /// <summary>
        /// The chest has nothing to update per frame.
        /// </summary>
        public void viewUpdate(float dt)
        {
        }

        private void open()
        {
            // Plays the village chest's click sound, then raises BUYDIAMONDS with 0 and two nulls.
            SoundManager.Instance().play(SoundManager.Instance().soundVillageChestClick);
            _platform.PopupController.callIncidentFuncs(Platform.PopupIncident.BUYDIAMONDS, 0, null, null);
        }
    }
}
