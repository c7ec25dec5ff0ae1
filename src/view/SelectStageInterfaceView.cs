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
        private SelectStagePopup _selectStagePopup;
        private SelectHeroPopup _selectHeroPopup;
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
        public SelectStageInterfaceView(ViewParent parent, logic.SelectStage selectStage) : base(parent, selectStage) {
            _outOfStageStatus = new OutOfStageStatus();
            _optionBtn = new OptionBtn(selectStage);
            _stageChest = new StageChest(selectStage);
            _boostShop = new BoostShop(selectStage);
            _selectStagePopup = new SelectStagePopup(parent, selectStage);
            _selectHeroPopup = new SelectHeroPopup(parent, selectStage);
            _buyCoinsPopup = new BuyCoinsPopup(parent, selectStage);
            _buyDiamondsPopup = new BuyDiamondsPopup(parent, selectStage);
            _yesnoPopup = new YesNoPopup(parent, selectStage);
            _confirmPopup = new ConfirmPopup(parent, selectStage);
            _optionPopup = new OptionPopup(parent, selectStage);
            _versionUpConfirmPopup = new VersionUpConfirmPopup(parent, selectStage);
            _lackOfDiamondsConfirmPopup = new LackOfDiamondsConfirmPopup(parent, selectStage);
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
            _selectStagePopup.releaseGameObjects();
            _selectHeroPopup.releaseGameObjects();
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
            _selectStagePopup.viewUpdate(dt);
            _selectHeroPopup.viewUpdate(dt);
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
