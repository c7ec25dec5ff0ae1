/*
 * Turns logic bodies into entity views and keeps their animation and sound in step with the stage.
 * The constructor registers stage incident handlers and builds a per-name table of appearance
 * sounds. makeObject picks a view class by body type and, except while preloading, plays a
 * throttled appearance sound. Each viewUpdate checks the stage state and pauses or resumes the
 * animators of active entities when that state changes. preload builds a body and view for every
 * registered entity name, and releasePreloaded hands them back.
 */
using System.Collections.Generic;
using UnityEngine;
using logic;
using phys;

namespace view
{
    public class EntitiesView : GroupView
    {
        /// <summary>
        /// Bodies created only so that preload can build their views; releasePreloaded releases
        /// each of them.
        /// </summary>
        private List<Body>                     _preloadedBodyList    = new List<Body>();
        private List<EntityView>               _preloadedGameObjects = new List<EntityView>();
        private bool                           _isPaused;
        /// <summary>
        /// Appearance sound settings keyed by a Monster or Obstacle Name; a name missing here plays
        /// nothing when its body appears.
        /// </summary>
        private Dictionary<string, AppearingSound> _appearingSounds;
    /// <summary>
    /// Throttle state for one appearance sound: nextSeq is the first render sequence at which it
    /// may play again, and starting at 0 means the first appearance always plays.
    /// </summary>
    private class AppearingSound
    {
        public SoundManager.SoundType sound;
        public float                  intervalSec;
        public bool                   needSoftBGM;
        public uint                   nextSeq;

        public AppearingSound(SoundManager.SoundType sound, float intervalSec = 5f, bool needSoftBGM = true) {
            this.sound = sound;
            this.nextSeq = 0;
            this.intervalSec =intervalSec;
            this.needSoftBGM = needSoftBGM;
        }

    }

    public EntitiesView(ViewParent parent, object logic) : base(parent, logic, GID.entity)
        {
            // MONSTERDEAD goes to a handler that does nothing; the other two incidents each play a
            // sound.
            _platform.IncidentController.pushFuncIncident(typeof(Stage.Incident), Stage.Incident.MONSTERDEAD, onMonsterDead);
            _platform.IncidentController.pushFuncIncident(typeof(Stage.Incident), Stage.Incident.MONSTERCOLLIDEWALL, onMonsterCollideWall);
            _platform.IncidentController.pushFuncIncident(typeof(Stage.Incident), Stage.Incident.OPENBOXMONSTER, onOpenBoxMonster);

            _appearingSounds = new Dictionary<string, AppearingSound>();
            // All four entries pass needSoftBGM false, so none of them softens the background
            // music; Fire may repeat after 3 s, the others after 5 s.
            _appearingSounds.Add("Bee", new AppearingSound(SoundManager.Instance().soundBeeAppearing, 5f, false));
            _appearingSounds.Add("slime", new AppearingSound(SoundManager.Instance().soundSlimeAppearing, 5f, false));
            _appearingSounds.Add("SlimeOLV", new AppearingSound(SoundManager.Instance().soundSlimeAppearing, 5f, false));
            _appearingSounds.Add("Fire", new AppearingSound(SoundManager.Instance().soundFireAppearing, 3f, false));

            _isPaused = false;
        }

        public override void releaseGameObjects()
        {
            base.releaseGameObjects();
        }

        public override void viewUpdate(float dt)
        {
            base.viewUpdate(dt);
            pauseWhenItIsNeeded();
        }

        /// <summary>
        /// Disables the Animator of each active alive object that is enabled and has a controller.
        /// pauseWhenItIsNeeded compares the stage against _isPaused, so a pause called while the
        /// stage runs normally is undone by resume on the next viewUpdate.
        /// </summary>
        public override void pause() {
            _isPaused = true;

            foreach (var pair in _aliveGameObjects) {
                GameObject obj = pair.Value.obj;
                if (!obj.activeSelf) continue;

                Animator anim = obj.GetComponent<Animator>();
                if (!anim.enabled) continue;
                if (anim.runtimeAnimatorController == null) continue;
                anim.enabled = false;
            }
        }

        /// <summary>
        /// Re-enables the Animator of every active alive object that has a controller, including
        /// any that were already disabled before pause.
        /// </summary>
        public override void resume() {
            _isPaused = false;

            foreach (var pair in _aliveGameObjects) {
                GameObject obj = pair.Value.obj;
                if (!obj.activeSelf) continue;

                Animator anim = obj.GetComponent<Animator>();
                if (anim.runtimeAnimatorController == null) continue;
                anim.enabled = true;
            }
        }

        /// <summary>
        /// Creates one body per name for the item, monster and obstacle kinds, at position 0 on
        /// Floor.ONE; other kinds are skipped.
        /// </summary>
        public void preload() {
            foreach (var pair in _platform.EntityManager.EveryEntity) {
                int type = pair.Key;
                HashSet<string> objectNames = pair.Value;
                switch (type) {
                    case EntityManager.kindItem: {
                        foreach (string name in objectNames) {
                            _preloadedBodyList.Add(Item.Create(_platform, 0, Floor.ONE, 0, name));
                        }
                        break;
                    }
                    case EntityManager.kindMonster: {
                        foreach (string name in objectNames) {
                            _preloadedBodyList.Add(Monster.Create(_platform, 0, Floor.ONE, name));
                        }
                        break;
                    }
                    case EntityManager.kindObstacle: {
                        foreach (string name in objectNames) {
                            _preloadedBodyList.Add(Obstacle.Create(_platform, 0, Floor.ONE, name));
                        }
                        break;
                    }
                }
            }

            foreach (Body body in _preloadedBodyList) {
                // Passing forPreload as true builds the view without an appearance sound; each
                // view is parked at (3, 3, 0).
                EntityView entity = makeObject(body, true) as EntityView;
                entity.obj.transform.position = new Vector3(3f, 3f, 0f);
                _preloadedGameObjects.Add(entity);
            }
        }

        /// <summary>
        /// Returns each preloaded view's object to its pool through release, then releases the
        /// bodies; removeObject does nothing in this class.
        /// </summary>
        public void releasePreloaded() {
            foreach (EntityView entity in _preloadedGameObjects) {
                removeObject(0, entity.obj);
                entity.release();
            }
            foreach (Body body in _preloadedBodyList) body.release();
        }

        protected override void removeObject(phys.BodyId id, GameObject obj)
        {
        }

        /// <summary>
        /// Checks the runtime type in the order Item, Obstacle, Monster, Equipment, so a body that
        /// matches several types gets the first view. Any other body yields null and plays no
        /// sound.
        /// </summary>
        protected override GroupItemView makeObject(Body body, bool forPreload)
        {
            phys.BodyId id = body.BodyId;

            GroupItemView entity;
            if (typeof(Item).IsAssignableFrom(body.GetType()))
            {
                entity = new ItemView();
                ((ItemView)entity).reset(_parent, (Item)body);
            }
            else if (typeof(Obstacle).IsAssignableFrom(body.GetType()))
            {
                entity = new ObstacleView();
                ((ObstacleView)entity).reset(_parent, (Obstacle)body);
            }
            else if (typeof(Monster).IsAssignableFrom(body.GetType()))
            {
                entity = new MonsterView();
                ((MonsterView)entity).reset(_parent, (Monster)body);
            }
            else if (typeof(Equipment).IsAssignableFrom(body.GetType()))
            {
                entity = EquipmentView.Create(_parent, (Equipment)body, _platform);
            }
            else
            {
                return null;
            }

            if (!forPreload) playAppearingSound(body);

            return entity;
        }
        
        private void onMonsterDead(int attribute)
        {
        }

        private void onMonsterCollideWall(int attribute)
        {
            SoundManager.Instance().play(SoundManager.Instance().soundCollideWall);
        }

        private void onOpenBoxMonster(int attribute)
        {
            SoundManager.Instance().play(SoundManager.Instance().soundOpenBox);
        }

        /// <summary>
        /// Only Monster and Obstacle bodies have their Name looked up, and time is counted in the
        /// camera's render sequence.
        /// </summary>
        private void playAppearingSound(Body body) {
            string name = string.Empty;
            if (typeof(Monster).IsAssignableFrom(body.GetType())) {
                name = ((Monster)body).Name;
            }
            else if (typeof(Obstacle).IsAssignableFrom(body.GetType())) {
                name = ((Obstacle)body).Name;
            }
            else {
                return;
            }

            uint seq = _platform.Camera.StateForRender.Sequence;

            AppearingSound sound;
            if (_appearingSounds.TryGetValue(name, out sound)) {
                if (sound.nextSeq <= seq) {
                    SoundManager.Instance().play(sound.sound);
                    if (sound.needSoftBGM) _parent.GetView<BGM>().setSoft();
                }
                // nextSeq moves forward on every appearance of that name, whether or not the sound
                // played, so a steady stream of appearances keeps the sound quiet. With a fixed
                // step of 0.02 s, for example, 5 s adds 250 sequences; the uint cast truncates any
                // fraction.
                sound.nextSeq = seq + (uint)(sound.intervalSec / Common.fixedDeltaTime);
            }
        }

        /// <summary>
        /// Pause is wanted when the platform is a Stage whose state is not RUN or which is flagged
        /// paused; for any other platform nothing happens. pause or resume runs only when that
        /// wanted state differs from _isPaused.
        /// </summary>
        private void pauseWhenItIsNeeded() {
            Stage stage = _platform as Stage;
            if (stage == null) return;

            bool shouldPaused = false;

            if (stage.StateController.CurrentState != Stage.State.RUN || stage.IsPaused) {
                shouldPaused = true;
            }

            if (shouldPaused != _isPaused) {
                if (shouldPaused) {
                    pause();
                } else {
                    resume();
                }
            }
        }
    }
}
