/*
 * Tells that a newer version exists: arg is a logic.Version.CheckResult and picks the text
 * logic.Text.versionUpConfirm[arg] (or the caller's text); Ok runs the caller's function, Close and
 * Android back only close.
 */
using logic;
using UnityEngine;
using Text = UnityEngine.UI.Text;

namespace view
{
    public class VersionUpConfirmPopup : PopupDialog {
        public VersionUpConfirmPopup(ViewParent viewParent, Platform platform) : base(viewParent, platform, "/Game/VersionUpConfirm", Platform.PopupIncident.VERSIONUP_CONFIRM) {
        }

        protected override bool setup(int type) {
            misc.ViewHelper.setupButton(_inside + "/Close", closeAndResetAndroidBack);
            misc.ViewHelper.setupButton(_inside + "/Ok", closeAndResetAndroidBack);

            if (type < 0 || type >= logic.Text.versionUpConfirm.Length) {
                type = 0;
            }
            GameObject.Find(_inside + "/Desc").GetComponent<Text>().text = logic.Text.versionUpConfirm[type];

            _platform.InputManager.pushAndroidBackFunc(closeAndResetAndroidBack);
            return true;
        }

        protected override bool setCallback(VoidFunc func) {
            if (func == null) {
                return true;
            }
            misc.ViewHelper.setupButton(_inside + "/Ok", delegate() {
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
