/*
 * Shows an Obstacle body on a GameObject from a pool shared by all obstacle views. reset sets the
 * body and sprite path, then the EntityView reset calls setShadow and setAnimation here.
 * setAnimation picks an animator controller by the obstacle's Name. For traps, bombs, banana peels
 * and poop it also registers callbacks on the body that fire animator triggers and, for some of
 * them, play a sound. release deactivates the object and returns it to the pool.
 */
using UnityEngine;
using logic;
using misc;

namespace view
{
    public class ObstacleView : EntityView
    {
        /// <summary>
        /// Built on the first reset: 30 inactive objects named Obstacle under /Entities. This pool
        /// is separate from the item pool, although both use the BasicEntity prefab.
        /// </summary>
        static ObjectPool<GameObject> _gameObjectPool = null;
        
        Obstacle      _body;

        public ObstacleView()
        {
        }

        public virtual void reset(ViewParent viewParent, Obstacle body)
        {
            if (_gameObjectPool == null)
            {
                _gameObjectPool = new ObjectPool<GameObject>(() =>
                {
                    GameObject newObj = GameObject.Instantiate<GameObject>(PrefabsHolder.GetPrefabs()["BasicEntity"]);
                    newObj.name = "Obstacle";
                    newObj.SetActive(false);
                    newObj.transform.SetParent(GameObject.Find("/Entities").transform);
                    return newObj;
                });
                _gameObjectPool.reserve(30);
            }

            // Both fields are set before base.reset, because setSprite and the shadow and
            // animation hooks read them.
            _body = body;
            _spriteFile = "stagedata/entities/" + body.Name;

            base.reset(_gameObjectPool.getObject(), viewParent);
        }
        
        public override void viewUpdate(float dt)
        {
        }

        public override void release()
        {
            _obj.SetActive(false);
            _gameObjectPool.releaseObject(obj); 
        }
        
        protected override void setShadow()
        {
            Transform child1                = obj.transform.GetChild(1);
            SpriteRenderer spr              = child1.gameObject.GetComponent<SpriteRenderer>();
            // The shadow sits Radius below the centre at z 0.1, so Radius 0.5 gives (0, -0.5,
            // 0.1), and it shows only when the body's Shadow is true.
            child1.localPosition            = new Vector3(0, -_body.Radius + 0f, 0.1f);
            spr.sprite                      = SpritesPool.loadSprite("stagedata/entities/shadow-ETC");
            spr.enabled                     = _body.Shadow;
        }
        
        /// <summary>
        /// Each callback captures the Animator of the object taken at this reset, and it stays
        /// registered on the body. TrapStatic and any unlisted name get no controller, so their
        /// animator is disabled.
        /// </summary>
        protected override void setAnimation()
        {
            Animator anim = _obj.GetComponent<Animator>();
            string name = string.Empty;
            if (_body.Name == "Fire")
            {
                name = "Fire";
            }
            else if (_body.Name == "TrapStatic")
            {
                name = string.Empty;
            }
            else if (_body.Name == "TrapMuted")
            {
                name = "TrapIron";
                // The cast requires the body to be a Trap. TrapMuted protrudes without a sound,
                // unlike Trap, Trap2 and TrapForest, which play soundTrap.
                Trap trap            = (Trap)_body;
                trap.setFuncActProtrude(() => {
                    anim.SetTrigger("protrude");
                });                
            }
            else if (_body.Name == "Trap" || _body.Name == "Trap2")
            {
                name = "TrapIron";
                Trap trap            = (Trap)_body;
                trap.setFuncActProtrude(() => {
                    anim.SetTrigger("protrude");
                    SoundManager.Instance().play(SoundManager.Instance().soundTrap);
                });
            }
            else if (_body.Name == "TrapForest")
            {
                name = "TrapForestMid";
                Trap trap            = (Trap)_body;
                trap.setFuncActProtrude(() => {
                    anim.SetTrigger("protrude");
                    SoundManager.Instance().play(SoundManager.Instance().soundTrap);
                });
            }
            else if (_body.Name == "CircularSaw")
            {
                // CircularSaw uses a controller under its own name and plays the saw sound when it
                // protrudes.
                name = _body.Name;
                Trap trap            = (Trap)_body;
                trap.setFuncActProtrude(() => {
                    anim.SetTrigger("protrude");
                    SoundManager.Instance().play(SoundManager.Instance().soundCircularSaw);
                });
            }
            else if (_body.Name == "Bomb")
            {
                name = _body.Name;
                Bomb bomb            = (Bomb)_body;
                // Bomb sets the state integer before firing act, which is the reverse of the order
                // in MonsterView's setActAndState.
                bomb.setFuncChangeState((state) => {
                    anim.SetInteger("state", state);
                    anim.SetTrigger("act");
                });
            }
            else if (_body.Name.StartsWith("BananaPeel"))
            {
                // Any name starting with BananaPeel is accepted, and the full name is used as the
                // controller name.
                name = _body.Name;
                BananaPeel banana = (BananaPeel)_body;
                banana.setFuncActPeel(() => {
                    anim.SetTrigger("peel");
                });
            }
            else if (_body.Name == "Poop")
            {
                name = _body.Name;
                Poop poop = (Poop)_body;
                poop.setFuncSurprise(() => {
                    anim.SetTrigger("surprise");
                    SoundManager.Instance().play(SoundManager.Instance().soundPoopSurprise);
                });
            }
            else if (_body.Name == "Jumper")
            {
                name = _body.Name;
            }
            else if (_body.Name == "Jumper2")
            {
                name = _body.Name;
            }
            else if (_body.Name == "SpeedTile")
            {
                name = _body.Name;
            }
            else if (_body.Name == "SlowTile")
            {
                name = _body.Name;
            }
            // Every mapped name must exist in the controller table, since the table is indexed
            // directly.
            if (name != string.Empty)
            {
                anim.runtimeAnimatorController = AnimatorsHolder.GetRuntimeAnimatorControllers()[name];
            }
            else
            {
                anim.runtimeAnimatorController = null;
            }
            if (anim.runtimeAnimatorController != null && _viewParent.IsPaused == false)
            {
                anim.enabled = true;
                anim.speed   = 1f;
            }
            else
            {
                anim.enabled = false;
            }
        }
    }
}
