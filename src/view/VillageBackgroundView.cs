/*
 * Drives the village background: scrolling clouds, a one-time opening animation, and the first
 * touch that leaves the title screen. A small state machine gates input: state 0 waits out the
 * opening and state 1 reacts to a touch. Static flags make both the opening and the online-service
 * sign-in happen only once per run, even though the view is built again each time the village is
 * shown.
 */
using UnityEngine;

namespace view {
    public class VillageBackgroundView : View {
        private logic.Platform _platform;
        /// <summary>
        /// 0 while the opening plays, 1 once touches are accepted.
        /// </summary>
        private int _state;
        private float _stateSec;
        private const float maxY = 3.4f;
        private const float Width = 12.8f;
        private static GameObject BackgroundVillage;
        private Transform _bgVillage;

        private BGLayer _clouds = new BGLayer();
        private static bool needOpening = true;
        private static bool needInitialize = true;

        public VillageBackgroundView(ViewParent parent, object logic) : base(parent, logic) {
            _platform = (logic.Platform)logic;

            if (BackgroundVillage == null) {
                BackgroundVillage = GameObject.Find("/BackgroundVillage");
            }
            BackgroundVillage.SetActive(true);
            _bgVillage = BackgroundVillage.GetComponent<Transform>();

            // clouds
            _clouds.tr = GameObject.Find("/BackgroundVillage/BgClouds").GetComponent<Transform>();
            _clouds.x = 0;
            _clouds.speedX = 1.2f;
            _clouds.width = Width;

            // Puts the village back at its shown position, since releaseGameObjects moves it to x
            // 25 before hiding it.
            _bgVillage.position = new Vector3(6.4f, maxY, 0);
            _state = 1;
            if (needOpening) {
                Animator anim = _bgVillage.GetComponent<Animator>();
                anim.Play("opening");
                needOpening = false;
                _state = 0;
                _stateSec = 0;
            }
        }

        public override void releaseGameObjects() {
            _bgVillage.position = new Vector3(25f, maxY, 0f);
            BackgroundVillage.SetActive(false);
        }

        public override void viewUpdate(float dt) {
            // While the platform is paused, nothing moves, not even the clouds, and touches are
            // ignored.
            if (_platform.IsPaused) return;

            // move to the left
            _clouds.update(dt);

            if (_state == 0) {
                _stateSec += dt;
                // The opening lasts a fixed 3 seconds of unpaused time. The return below drops any
                // touch in that window.
                if (_stateSec > 3f)
                    _state = 1;
                return;
            }


            if (misc.Helper.IsTouchedInThisFrame()) {

                // Runs once per run. The sign-in callback only sets a flag for SelectStagePopup,
                // and it sets it whether sign-in succeeded or not.
                if (needInitialize) {
                    logic.EveryplayManager.initialize();
                    logic.PlatformManager.initialize((bool success) => {
                        view.SelectStagePopup.NeedGPGLoginCheck = true;
                    });
                    needInitialize = false;
                }

                SoundManager.Instance().play(SoundManager.Instance().soundClick);
                // A hero value of 0 or a pending hero change sends the player to hero selection
                // first. Otherwise stage selection opens directly.
                if (logic.PlayerData.getHero() == 0 || logic.Settings.changeHero)
                    _platform.PopupController.callIncidentFuncs(logic.Platform.PopupIncident.SELECT_HERO, 0);
                else
                    _platform.PopupController.callIncidentFuncs(logic.Platform.PopupIncident.SELECT_STAGE, -1);
            }
        }

        public override void pause() {
        }

        public override void resume() {
        }

        private class BGLayer {
            public float width;
            public float x;
            public float speedX;
            public Transform tr;

            public void update(float dt) {
                x = x + dt * speedX;
                // Mathf.Repeat wraps x into 0..width, so the layer slides left and jumps back
                // after each width. For example, with width 12.8 and x 14, Repeat gives 1.2, so
                // the position is 6.4 - 1.2 = 5.2.
                float offsetX = -Mathf.Repeat(x, width);
                tr.position = new Vector3(width / 2 + offsetX, tr.position.y, tr.position.z);
            }
        }
    }

}
