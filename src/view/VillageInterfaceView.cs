/*
 * Builds the village home screen from the status panel, option button, up/down buttons, stage
 * chest and the shared popups, all tied to one Village logic object. It passes release and
 * per-frame updates on to these parts, so the screen shows and hides as one unit.
 */
using UnityEngine;

namespace view {
    public class VillageInterfaceView : View {
        private logic.Village _village;
        private VillageStatus _villageStatus;
        private OptionBtn _optionBtn;
        private UpDownBtns _upDownBtns;
        private StageChest _stageChest;
        private SelectStagePopup _selectStagePopup;
        private SelectHeroPopup _selectHeroPopup;
        private BuyCoinsPopup _buyCoinsPopup;
        private BuyDiamondsPopup _buyDiamondsPopup;
        private YesNoPopup _yesnoPopup;
        private ConfirmPopup _confirmPopup;

        /// <summary>
        /// VillageStatus is created first, so the in-stage widgets are hidden, the village panel is
        /// shown and UIController is claimed before the other parts are set up.
        /// </summary>
        public VillageInterfaceView(ViewParent parent, logic.Village village) : base(parent, village) {
            _village = village;
            _villageStatus = new VillageStatus(_village);
            _optionBtn = new OptionBtn(_village);
            _upDownBtns = new UpDownBtns(_village);
            _stageChest = new StageChest(_village);
            _selectStagePopup = new SelectStagePopup(parent, _village);
            _selectHeroPopup = new SelectHeroPopup(parent, _village);
            _buyCoinsPopup = new BuyCoinsPopup(parent, _village);
            _buyDiamondsPopup = new BuyDiamondsPopup(parent, _village);
            _yesnoPopup = new YesNoPopup(parent, _village);
            _confirmPopup = new ConfirmPopup(parent, _village);
        }

        /// <summary>
        /// Every part the constructor creates is released here, so any new part must be added to
        /// the constructor, this method and, if it animates, viewUpdate.
        /// </summary>
        public override void releaseGameObjects() {
            _villageStatus.releaseGameObjects();
            _optionBtn.releaseGameObjects();
            _upDownBtns.releaseGameObjects();
            _stageChest.releaseGameObjects();
            _selectStagePopup.releaseGameObjects();
            _selectHeroPopup.releaseGameObjects();
            _buyCoinsPopup.releaseGameObjects();
            _buyDiamondsPopup.releaseGameObjects();
            _yesnoPopup.releaseGameObjects();
            _confirmPopup.releaseGameObjects();
        }

        /// <summary>
        /// The up/down buttons and the chest are ticked along with the popups. The status panel and
        /// the option button get no per-frame update.
        /// </summary>
        public override void viewUpdate(float dt) {
            _upDownBtns.viewUpdate(dt);
            _stageChest.viewUpdate(dt);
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
