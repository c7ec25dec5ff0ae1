/*
 * Switches a BGM player component on or off each view frame according to pause state, stage state
 * and the hero's progress through the stage.
 */
using logic;
using UnityEngine;

namespace view
{
    public class BGM : View
    {
        private Stage _stage;
        private Platform _platform;

        private BGMScript _bgm;
        private float _prevPosx;

        public BGM(ViewParent parent, object logic)
            : base(parent, logic)
        {
            // logic may be a full Stage or only a Platform; in the latter case _stage is null, and
            // viewUpdate keeps the music on.
            _stage = logic as Stage;
            _platform = logic as Platform;
            _bgm = GameObject.Find("BGM").GetComponent<BGMScript>();
        }

        public void initialize(string name, bool needLoop = false)
        {
            _bgm.initialize(_stage, name, needLoop);
        }

        public override void releaseGameObjects()
        {
            _bgm.release();
        }

        public void setSoft()
        {
            _bgm.setSoft();
        }

        /// <summary>
        /// Checks run in priority order: paused gives off, no Stage gives on, not RUN gives off,
        /// within the last 20 units gives off, past unit 16 gives on. At units 16 and below nothing
        /// is called, so the earlier state holds. With StageLength 200, music is switched on from
        /// unit 17 to 180 and off after that.
        /// </summary>
        public override void viewUpdate(float dt)
        {
            if (_platform.IsPaused)
            {
                _bgm.off(1f);
                return;
            }

            if (_stage == null)
            {
                _bgm.on();
                return;
            }

            if (_stage.StateController.CurrentState != Stage.State.RUN)
            {
                _bgm.off(1f);
                return;
            }

            if ((uint)_stage.Hero.CurrentUnitPos > _stage.Game.StageLength - 20)
            {
                _bgm.off(1f);
                return;
            }

            if ((uint)_stage.Hero.CurrentUnitPos > 16)
            {
                _bgm.on();
            }
        }

        public override void pause()
        {
        }

        public override void resume()
        {
        }
    }
}
