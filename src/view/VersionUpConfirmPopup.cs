/*
 * Tells that a newer version exists: arg is a logic.Version.CheckResult and picks the text
 * logic.Text.versionUpConfirm[arg]; Ok runs the caller's function, Close and Android back only close.
 */
using logic;

namespace view
{
    public class VersionUpConfirmPopup : YesNoPopup {
        public VersionUpConfirmPopup(ViewParent viewParent, Platform platform) : base(viewParent, platform, "/Game/VersionUpConfirm", Platform.PopupIncident.VERSIONUP_CONFIRM, new[] { "/Close", "/Ok" }, logic.Text.versionUpConfirm) {
        }
    }
}
