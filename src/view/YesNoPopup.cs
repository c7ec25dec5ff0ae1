/*
 * Asks a yes/no question with the text logic.Text.yesNoPopup[arg]: Yes runs the caller's function,
 * No, Close and Android back only close. VersionUpConfirmPopup is the same with an Ok button.
 */
using logic;
using UnityEngine;
using Text = UnityEngine.UI.Text;

namespace view
{
    public class YesNoPopup : PopupDialog {
        private readonly string[] _buttons; // the last one runs the caller's function
        private readonly string[] _texts;

        public YesNoPopup(ViewParent viewParent, Platform platform) : this(viewParent, platform, "/Game/YesNo", Platform.PopupIncident.YESNO, new[] { "/Close", "/No", "/Yes" }, logic.Text.yesNoPopup) {
        }

        protected YesNoPopup(ViewParent viewParent, Platform platform, string objectName, int incident, string[] buttons, string[] texts) : base(viewParent, platform, objectName, incident) {
            _buttons = buttons;
            _texts = texts;
        }

        protected override bool setup(int type) {
            foreach (string button in _buttons) {
                misc.ViewHelper.setupButton(_inside + button, closeAndResetAndroidBack);
            }
            GameObject.Find(_inside + "/Desc").GetComponent<Text>().text = _texts[type];

            _platform.InputManager.pushAndroidBackFunc(closeAndResetAndroidBack);
            return true;
        }

        protected override bool setCallback(VoidFunc func) {
            if (func == null) {
                return true;
            }
            misc.ViewHelper.setupButton(_inside + _buttons[_buttons.Length - 1], delegate() {
                closeAndResetAndroidBack();
                func();
            });
            return true;
        }

        private void closeAndResetAndroidBack() {
            closeWS();
            _platform.InputManager.popAndroidBackFunc();
        }
    }
}
