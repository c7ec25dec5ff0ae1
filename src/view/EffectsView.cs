/*
 * Plays pooled visual effects for bodies in the effect group and returns their GameObjects to
 * per-name pools when they are removed. The pools are static: the first instance builds them from
 * a fixed table of prefab names and reserve counts, and later instances share them. makeObject
 * draws from the pool matching the effect's name, copies the object's depth onto the effect,
 * applies the effect's sprite and starts playback. removeObject deactivates the object and returns
 * it to the pool keyed by its GameObject name. pause and resume act on the particle systems of the
 * live objects tracked by the base GroupView.
 */
using System.Collections.Generic;
using System.Linq;
using phys;
using UnityEngine;
using logic;
using misc;

namespace view
{
    /// <summary>
    /// エフェクトの GameObject をプールから取り出して再生し、終了時にプールへ戻す view です。
    /// </summary>
    public class EffectsView : GroupView
    {
        /// <summary>
        /// Keyed by prefab name; each pooled object's name equals its key, which is how
        /// removeObject finds the right pool.
        /// </summary>
        private static System.Collections.Generic.Dictionary<string, misc.ObjectPool<GameObject>> _gameObjectPools;
        private List<GameObject> _preloadedGameObjects = new List<GameObject>();

        /// <summary>
        /// Animator hash of "OneShot", computed once; 0 marks it as not yet computed.
        /// </summary>
        private static int hashNameOneShot = 0;

        public EffectsView(ViewParent parent, object logic)
            : base(parent, logic, GID.effect)
        {
            if (hashNameOneShot == 0)
            {
                hashNameOneShot = Animator.StringToHash("OneShot");
            }

            if (_gameObjectPools == null)
            {
                _gameObjectPools = new Dictionary<string, ObjectPool<GameObject>>();

                var tuples = new misc.Tuple<string, int>[] {
                    misc.Tuple.New("PickupEffect", 5),
                    misc.Tuple.New("PickupSmallEffect", 5),
                    misc.Tuple.New("BasicHitEffect", 1),
                    misc.Tuple.New("BurningEffect", 1),
                    misc.Tuple.New("TrapHitEffect", 1),
                    misc.Tuple.New("MonsterHitEffect", 3),
                    misc.Tuple.New("MonsterDeadFollowEffect", 3),
                    misc.Tuple.New("MonsterCollideWallEffect", 3),
                    misc.Tuple.New("SwordHitEffect", 3),
                    misc.Tuple.New("OpenBoxEffect", 3),
                    misc.Tuple.New("StoneCollideEffect", 3),
                    misc.Tuple.New("TargetItemEffect", 25),
                    misc.Tuple.New("NumGold1Effect", 5),
                    misc.Tuple.New("NumGold2Effect", 5),
                    misc.Tuple.New("NumGold3Effect", 5),
                    misc.Tuple.New("NumGold5Effect", 5),
                    misc.Tuple.New("NumGold10Effect", 5),
                    misc.Tuple.New("NumGold15Effect", 5),
                    misc.Tuple.New("NumGold20Effect", 5),
                    misc.Tuple.New("NumGold30Effect", 5),
                    misc.Tuple.New("SpeedUpEffect", 10),
                    misc.Tuple.New("TrailGhostEffect", 20),
                    misc.Tuple.New("TrailGhostShortEffect", 10),
                    misc.Tuple.New("TrailGhostWeakEffect", 20),
                    misc.Tuple.New("JumpSmokeEffect", 3),
                    misc.Tuple.New("LandSmokeEffect", 3),
                    misc.Tuple.New("DoubleJumpEffect", 3),
                    misc.Tuple.New("JumpMarkEffect", 5),
                };
                foreach (var tuple in tuples)
                {
                    // The factory lambda captures this per-iteration copy of the name, so each
                    // pool instantiates its own prefab.
                    string copyEffectName = (tuple.First).Clone() as string;

                    ObjectPool<GameObject> pool = new ObjectPool<GameObject>(() =>
                    {
                        // New objects are created inactive under /Effects and named after the key
                        // so removeObject can route them back.
                        GameObject go = GameObject.Instantiate(PrefabsHolder.GetPrefabs()[copyEffectName]) as GameObject;
                        go.name = copyEffectName;
                        go.SetActive(false);
                        go.transform.SetParent(GameObject.Find("/Effects").transform);
                        return go;
                    });
                    // Pre-creates the listed count for each name, for example 25 for
                    // TargetItemEffect.
                    pool.reserve(tuple.Second);
                    _gameObjectPools.Add(tuple.First, pool);
                }
            }
        }

        public override void releaseGameObjects()
        {
            base.releaseGameObjects();
        }

        public override void viewUpdate(float dt)
        {
            base.viewUpdate(dt);
        }

        public override void pause()
        {
            foreach (var item in _aliveGameObjects)
            {
                var obj = item.Value.obj;
                if (!obj.activeSelf)
                {
                    continue;
                }

                var particle = getParticleSystem(obj);
                if (particle == null)
                {
                    continue;
                }

                // Only systems that are playing get paused, and resume restarts only paused ones,
                // so a system stopped for another reason stays stopped.
                if (!particle.isPlaying)
                {
                    continue;
                }

                particle.Pause();
            }
        }

        public override void resume()
        {
            foreach (var item in _aliveGameObjects)
            {
                var obj = item.Value.obj;
                if (!obj.activeSelf)
                {
                    continue;
                }

                var particle = getParticleSystem(obj);
                if (particle == null)
                {
                    continue;
                }

                if (!particle.isPaused)
                {
                    continue;
                }

                particle.Play();
            }
        }

        public void preload()
        {
            foreach (var item in _gameObjectPools)
            {
                var pool = item.Value;
                var go = pool.getObject();
                // Moves it to (3, 3) while keeping its depth, then plays it; releasePreloaded
                // returns these objects to their pools.
                go.transform.position = new Vector3(3, 3, go.transform.position.z);
                playEffectGameObject(go);
                _preloadedGameObjects.Add(go);
            }
        }

        public void releasePreloaded()
        {
            foreach (var item in _preloadedGameObjects)
            {
                // Passes id 0, since removeObject uses only the object.
                removeObject(0, item);
            }
        }

        protected override void removeObject(BodyId id, GameObject obj)
        {
            obj.SetActive(false);

            var key = obj.name;
            // The pool is chosen by the GameObject's name, which the pool factory set to the key.
            _gameObjectPools[key].releaseObject(obj);
        }

        protected override GroupItemView makeObject(phys.Body body, bool forPreload)
        {
            // The cast throws InvalidCastException if the body is not a logic.Effect.
            var effect = (logic.Effect)body;

            var key = effect.Name;

            var go = _gameObjectPools[key].getObject();
            // The effect takes the pooled object's z, so its depth matches the prefab's.
            effect.setPosZ(go.transform.position.z);

            // State.updateFromStates copies rather than blends any state whose AbsoluteTransform
            // is set, and State.update calls resetAbsoluteTransform on the body after each
            // snapshot.
            effect.BodyState.toggleOnAbsoluteTransformForThisFrame();

            setSprite(go, effect.Sprite, effect.SpriteColor);
            playEffectGameObject(go);

            var itemView = new GroupItemView();
            itemView.reset(go);

            return itemView;
        }

        private void setSprite(GameObject obj, Sprite sprite, Color spriteColor)
        {
            // A null sprite leaves the renderer as the prefab set it.
            if (sprite == null)
            {
                return;
            }

            var renderer = obj.GetComponent<SpriteRenderer>();
            renderer.sprite = sprite;
            renderer.color = spriteColor;
        }

        private void playEffectGameObject(GameObject obj)
        {
            obj.SetActive(true);

            var particle = getParticleSystem(obj);

            if (particle != null)
            {
                particle.Play();
            }

            // The Animator's OneShot state is played only when no ParticleSystem was found on the
            // object or its first child.
            if (particle == null)
            {
                var animator = obj.GetComponent<Animator>();
                if (animator != null)
                {
                    animator.Play(hashNameOneShot);
                }
            }

        }

        private ParticleSystem getParticleSystem(GameObject obj)
        {
            var particle = obj.GetComponent<ParticleSystem>();
            // Only the first child is checked when the object itself has no ParticleSystem.
            if (particle == null && obj.transform.childCount > 0)
            {
                particle = obj.transform.GetChild(0).GetComponent<ParticleSystem>();
            }

            return particle;
        }
    }
}
