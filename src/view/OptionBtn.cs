/*
 * The screen's option button: a click opens the OPTION popup.
 */
using logic;
using UnityEngine;
using UnityEngine.UI;

namespace view
{
    public class OptionBtn
    {
        private Platform _platform;
        private GameObject _btn;

        public OptionBtn(Platform platform)
        {
            _platform = platform;
            // The object from setupButton is kept so releaseGameObjects can reach its Button.
            _btn = misc.ViewHelper.setupButton("/Interface/OptionBtn", showOption);
        }

        public void releaseGameObjects()
        {
            // Every click listener of the button is removed, not only showOption.
            _btn.GetComponent<Button>().onClick.RemoveAllListeners();
        }

        private void showOption()
        {
            SoundManager.Instance().play(SoundManager.Instance().soundClick);
            // OPTION is raised with 0 and two nulls as its arguments; the popup controller's
            // registered functions handle it.
            _platform.PopupController.callIncidentFuncs(Platform.PopupIncident.OPTION, 0, null, null);
        }
    }
}
