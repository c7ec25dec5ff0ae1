/*
 * Shows a popup for running short of diamonds, with a close button and a Shop button that closes
 * the popup and raises the BUYDIAMONDS incident.
 */
using logic;
using UnityEngine;
using UnityEngine.UI;

namespace view
{
    public class LackOfDiamondsConfirmPopup : PopupDialog {
        public LackOfDiamondsConfirmPopup(ViewParent viewParent, Platform platform) : base(viewParent, platform, "/Game/LackOfDiamondsConfirm", Platform.PopupIncident.LACKOFDIAMONDS_CONFIRM) {
        }

        protected override bool setup(int type) {
            misc.ViewHelper.setupButton(_inside + "/Close", closeAndResetAndroidBack);
            misc.ViewHelper.setupButton(_inside + "/Shop", goShop);
            // Pushes the back-button handler that closeAndResetAndroidBack pops, so each way of
            // closing removes the entry this setup added.
            _platform.InputManager.pushAndroidBackFunc(closeAndResetAndroidBack);

            SoundManager.Instance().play(SoundManager.Instance().soundUICompleteStar);

            return true;
        }

        private void closeAndResetAndroidBack() {
            closeWS();
            _platform.InputManager.popAndroidBackFunc();
        }

        private void goShop() {
            closeAndResetAndroidBack();
            SoundManager.Instance().play(SoundManager.Instance().soundVillageChestClick);
            _platform.PopupController.callIncidentFuncs(logic.Platform.PopupIncident.BUYDIAMONDS, 0, null, null);
        }
    }
}
