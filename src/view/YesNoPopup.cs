/*
 * Asks a yes/no question: the text is logic.Text.yesNoPopup[arg] (or the caller's text), Yes runs
 * the caller's function, No, Close and Android back only close.
 */
using logic;
using UnityEngine;
using Text = UnityEngine.UI.Text;

namespace view
{
    public class YesNoPopup : PopupDialog {
        public YesNoPopup(ViewParent viewParent, Platform platform) : base(viewParent, platform, "/Game/YesNo", Platform.PopupIncident.YESNO) {
        }

        protected override bool setup(int type) {
            misc.ViewHelper.setupButton(_inside + "/Close", closeAndResetAndroidBack);
            misc.ViewHelper.setupButton(_inside + "/No", closeAndResetAndroidBack);
            misc.ViewHelper.setupButton(_inside + "/Yes", closeAndResetAndroidBack);

            if (type < 0 || type >= logic.Text.yesNoPopup.Length) {
                type = 0;
            }
            GameObject.Find(_inside + "/Desc").GetComponent<Text>().text = logic.Text.yesNoPopup[type];

            _platform.InputManager.pushAndroidBackFunc(closeAndResetAndroidBack);
            return true;
        }

        protected override bool setCallback(VoidFunc func) {
            if (func == null) {
                return true;
            }
            misc.ViewHelper.setupButton(_inside + "/Yes", delegate() {
                closeAndResetAndroidBack();
                func();
            });
            return true;
        }

        protected override void setText(string str) {
            if (string.IsNullOrEmpty(str)) {
                return;
            }
            GameObject.Find(_inside + "/Desc").GetComponent<Text>().text = str;
        }

        private void closeAndResetAndroidBack() {
            closeWS();
            _platform.InputManager.popAndroidBackFunc();
        }
    }
}
