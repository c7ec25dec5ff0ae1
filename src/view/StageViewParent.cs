/*
 * Builds a stage's views: the background, lane and wall tiles, entities, effects, the heroes and
 * their pet, the status widgets and music, the ready, complete, game-over and interstage-shop
 * screens, and the popups the stage raises (pause, buy coins, confirm, and the shop's
 * lack-of-diamonds notice with the diamond shop it leads to).
 * preload shows every entity and effect the stage uses once, so their objects exist before the
 * run; the first update after it releases them.
 */
using System.Collections.Generic;
using logic;

namespace view
{
    public class StageViewParent : ViewParent
    {
        private EntitiesView _entitiesView;
        private EffectsView _effectsView;
        private Ready _ready;
        private Complete _complete;
        private GameOver _gameOver;
        private InterstageShop _interstageShop;
        private List<PopupDialog> _popups = new List<PopupDialog>();
        private bool _isPreloaded;

        public void initialize(Stage stage)
        {
            new BackgroundView(this, stage);
            new LanesView(this, stage);
            new WallsView(this, stage);
            _entitiesView = new EntitiesView(this, stage);
            _effectsView = new EffectsView(this, stage);
            new HeroesView(this, stage);
            new StageStatus(this, stage);
            new BGM(this, stage);

            _ready = new Ready(stage);
            _complete = new Complete(stage);
            _gameOver = new GameOver(stage);
            _interstageShop = new InterstageShop(stage);

            _popups.Add(new PausePopup(this, stage));
            _popups.Add(new BuyCoinsPopup(this, stage));
            _popups.Add(new ConfirmPopup(this, stage));
            _popups.Add(new LackOfDiamondsConfirmPopup(this, stage));
            _popups.Add(new BuyDiamondsPopup(this, stage));
        }

        public void preload()
        {
            _entitiesView.preload();
            _effectsView.preload();
            _isPreloaded = true;
        }

        public bool isPreloaded()
        {
            return _isPreloaded;
        }

        public void releasePreloaded()
        {
            _entitiesView.releasePreloaded();
            _effectsView.releasePreloaded();
            _isPreloaded = false;
        }

        public override void updateChildren(float dt)
        {
            base.updateChildren(dt);
            _ready.viewUpdate(dt);
            _complete.viewUpdate(dt);
            _gameOver.viewUpdate(dt);
            _interstageShop.viewUpdate(dt);
            foreach (PopupDialog popup in _popups)
            {
                popup.viewUpdate(dt);
            }
        }

        public override void releaseGameObjects()
        {
            foreach (PopupDialog popup in _popups)
            {
                popup.releaseGameObjects();
            }
            _popups.Clear();
            _ready.releaseGameObjects();
            _complete.releaseGameObjects();
            _gameOver.releaseGameObjects();
            _interstageShop.releaseGameObjects();
            base.releaseGameObjects();
        }
    }
}
