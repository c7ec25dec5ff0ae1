/*
 * Builds the stage-selection screen from the status hider, option button, stage chest, boost shop
 * and every popup, all bound to the same SelectStage logic. The view passes its lifecycle on to
 * these parts. releaseGameObjects reaches every part, but viewUpdate ticks only some popups.
 * Creating OutOfStageStatus first hides the in-stage widgets and claims UIController before the
 * other parts are built.
 */
using UnityEngine;

namespace view {
    public class SelectStageInterfaceView : View {
        private OutOfStageStatus _outOfStageStatus;
        private OptionBtn _optionBtn;
        private StageChest _stageChest;
        private BoostShop _boostShop;
        private SelectStagePopup _selectStage;
        private SelectHeroPopup _selectHero;
        private BuyCoinsPopup _buyCoinsPopup;
        private BuyDiamondsPopup _buyDiamondsPopup;
        private YesNoPopup _yesnoPopup;
        private ConfirmPopup _confirmPopup;
        private OptionPopup _optionPopup;
        private VersionUpConfirmPopup _versionUpConfirmPopup;
        private LackOfDiamondsConfirmPopup _lackOfDiamondsConfirmPopup;

        /// <summary>
        /// The popups also receive the parent view. The button, chest and shop parts need only the
        /// logic object.
        /// </summary>
        public SelectStageInterfaceView(ViewParent parent, logic.SelectStage ss) : base(parent, ss) {
            _outOfStageStatus = new OutOfStageStatus();
            _optionBtn = new OptionBtn(ss);
            _stageChest = new StageChest(ss);
            _boostShop = new BoostShop(ss);
            _selectStage = new SelectStagePopup(parent, ss);
            _selectHero = new SelectHeroPopup(parent, ss);
            _buyCoinsPopup = new BuyCoinsPopup(parent, ss);
            _buyDiamondsPopup = new BuyDiamondsPopup(parent, ss);
            _yesnoPopup = new YesNoPopup(parent, ss);
            _confirmPopup = new ConfirmPopup(parent, ss);
            _optionPopup = new OptionPopup(parent, ss);
            _versionUpConfirmPopup = new VersionUpConfirmPopup(parent, ss);
            _lackOfDiamondsConfirmPopup = new LackOfDiamondsConfirmPopup(parent, ss);
        }

        /// <summary>
        /// Releases every part the constructor created, starting with the status hider, which shows
        /// the widgets it hid and gives back its UIController claim.
        /// </summary>
        public override void releaseGameObjects() {
            _outOfStageStatus.releaseGameObjects();
            _optionBtn.releaseGameObjects();
            _stageChest.releaseGameObjects();
            _boostShop.releaseGameObjects();
            _selectStage.releaseGameObjects();
            _selectHero.releaseGameObjects();
            _buyCoinsPopup.releaseGameObjects();
            _buyDiamondsPopup.releaseGameObjects();
            _yesnoPopup.releaseGameObjects();
            _confirmPopup.releaseGameObjects();
            _optionPopup.releaseGameObjects();
            _versionUpConfirmPopup.releaseGameObjects();
            _lackOfDiamondsConfirmPopup.releaseGameObjects();
        }
        
        /// <summary>
        /// Only six popups are ticked here. The option, version-up and lack-of-diamonds popups, and
        /// the button, chest and shop, get no per-frame update from this view.
        /// </summary>
        public override void viewUpdate(float dt) {
            _selectStage.viewUpdate(dt);
            _selectHero.viewUpdate(dt);
            _buyCoinsPopup.viewUpdate(dt);
            _buyDiamondsPopup.viewUpdate(dt);
            _yesnoPopup.viewUpdate(dt);
            _confirmPopup.viewUpdate(dt);
        }
        
        public override void pause() {
        }
        
        public override void resume() {
        }
    }

}
