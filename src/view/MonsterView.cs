/*
 * Shows a Monster body on a GameObject taken from one of two static pools, a RollingStone pool or
 * a general one, chosen by the body's Name. reset sets the sprite path and runs the EntityView
 * reset, which calls setShadow and setAnimation here. It then runs setup, which wires the body's
 * state callbacks to the Animator, the hit callback to the HP bar, and the falling-down tracking.
 * viewUpdate reacts to falling-down changes, onHit redraws or hides the HP bar, and release
 * returns the object to the pool it came from.
 */
using UnityEngine;
using logic;
using misc;

namespace view
{
    public class MonsterView : EntityView
    {
        /// <summary>
        /// Shared by all MonsterViews and built on the first reset: 30 objects from MonsterEntity
        /// and 3 from RollingStoneEntity, all inactive under /Entities.
        /// </summary>
        static ObjectPool<GameObject> _gameObjectPool = null;
        static ObjectPool<GameObject> _rollingStonePool = null;
        Monster                              _body;
        FallingDownMonster                       _fallingDownMonster;
        GroundMonster                            _rollingStone;
        /// <summary>
        /// Last falling-down value applied, so viewUpdate touches renderers only when that value
        /// changes.
        /// </summary>
        bool                                     _prevIsFallingDown;

        /// <summary>
        /// Set by setup only for state-driven bodies or a RollingStone and null otherwise, which
        /// setState and setActAndState check before use.
        /// </summary>
        Animator               _animator;
        /// <summary>
        /// Kept only when the body has a shadow, so hiding it while falling or dead can never bring
        /// back a shadow that was meant to stay off.
        /// </summary>
        SpriteRenderer         _shadowRenderer;
        GameObject             _hpBar;
        Transform              _hpGreen;
        Transform              _hpRed;

        public MonsterView()
        {
        }

        public virtual void reset(ViewParent viewParent, Monster body)
        {
            if (_gameObjectPool == null)
            {
                _gameObjectPool = new ObjectPool<GameObject>(() =>
                {
                    GameObject newObj = GameObject.Instantiate<GameObject>(PrefabsHolder.GetPrefabs()["MonsterEntity"]);
                    newObj.name = "Monster";
                    newObj.SetActive(false);
                    newObj.transform.SetParent(GameObject.Find("/Entities").transform);
                    return newObj;
                });
                _gameObjectPool.reserve(30);
            }

            if (_rollingStonePool == null)
            {
                _rollingStonePool = new ObjectPool<GameObject>(() =>
                {
                    GameObject newObj = GameObject.Instantiate<GameObject>(PrefabsHolder.GetPrefabs()["RollingStoneEntity"]);
                    newObj.name = "RollingStone";
                    newObj.SetActive(false);
                    newObj.transform.SetParent(GameObject.Find("/Entities").transform);
                    return newObj;
                });
                _rollingStonePool.reserve(3);
            }

            _body = body;
            _spriteFile = "stagedata/entities/" + body.Name;

            GameObject obj;
            // release uses the same Name test, so the body's Name must not change while this view
            // holds the object, or the object would go back to the other pool.
            if (_body.Name == "RollingStone") {
                obj = _rollingStonePool.getObject();
            } else {
                obj = _gameObjectPool.getObject();
            }
            base.reset(obj, viewParent);
            // setup runs after base.reset, so setShadow has already filled _shadowRenderer by this
            // point.
            setup();
        }

        /// <summary>
        /// When falling starts, the shadow is hidden and, for a RollingStone only, the jumping
        /// parameter is set; when falling stops, both are reversed.
        /// </summary>
        public override void viewUpdate(float dt)
        {
            if (_fallingDownMonster != null)
            {
                bool isFallingDown = _fallingDownMonster.IsFallingDown;
                if (isFallingDown != _prevIsFallingDown)
                {
                    _prevIsFallingDown = isFallingDown;
                    if (_shadowRenderer != null) _shadowRenderer.enabled = !isFallingDown;
                    if (_rollingStone != null) _animator.SetBool("jumping", isFallingDown);
                }
            }
        }
        
        public override void release()
        {
            _obj.SetActive(false);
            if (_body.Name == "RollingStone") {
                _rollingStonePool.releaseObject(_obj);
            } else {
                _gameObjectPool.releaseObject(_obj);
            }
        }
        
        protected override void setShadow()
        {
            Transform child1                = obj.transform.GetChild(1);
            SpriteRenderer spr              = child1.gameObject.GetComponent<SpriteRenderer>();
            // Puts the Monster shadow Radius below the centre, so Radius 0.4 gives (0, -0.4, 0).
            child1.localPosition            = new Vector3(0, -_body.Radius + 0f, 0);
            spr.sprite                      = SpritesPool.loadSprite("stagedata/entities/shadow-Monster");
            spr.enabled                     = _body.Shadow;
            
            if (_body.Shadow)
            {
                _shadowRenderer = spr;
            }
            else
            {
                _shadowRenderer = null;
            }
        }
        
        /// <summary>
        /// Maps the body Name to a controller name. ghast, creeper and slime are capitalised, the
        /// listed names are used as they stand, and a name ending in Box loses a leading Std, so
        /// StdWoodBox gives WoodBox. Any other name gets no controller and a disabled animator. A
        /// mapped name must exist in the table, since the table is indexed directly.
        /// </summary>
        protected override void setAnimation()
        {
            Animator anim = _obj.GetComponent<Animator>();
            string name = string.Empty;
            Monster body = _body;
            if (body.Name == "ghast")
            {
                name = "Ghast";
            }
            else if (body.Name == "creeper")
            {
                name = "Creeper";
            }
            else if (body.Name == "slime")
            {
                name = "Slime";
            }
            else if (body.Name == "Bee")
            {
                name = body.Name;
            }
            else if (body.Name == "FireFly")
            {
                name = body.Name;
            }
            else if (body.Name == "Arrow")
            {
                name = body.Name;
            }
            else if (body.Name == "Bat")
            {
                name = body.Name;
            }
            else if (body.Name == "SlimeOLV")
            {
                name = body.Name;
            }
            else if (body.Name == "RollingStone")
            {
                name = body.Name;
            }
            else if (body.Name == "Punch")
            {
                name = body.Name;
            }
            else if (body.Name == "Skull")
            {
                name = body.Name;
            }
            else if (body.Name == "SlimeBasic")
            {
                name = body.Name;
            }
            else if (body.Name == "SlimeCap")
            {
                name = body.Name;
            }
            else if (body.Name == "SlimeMustache")
            {
                name = body.Name;
            }
            else if (body.Name == "SktSword")
            {
                name = body.Name;
            }
            else if (body.Name.EndsWith("Box"))
            {
                name = body.Name;
                if (name.StartsWith("Std")) {
                    name = name.Remove(0, 3);
                }
            }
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

        /// <summary>
        /// Callback given to state-driven monsters; it sets the Animator's state integer and does
        /// nothing when no Animator was kept.
        /// </summary>
        void setState(int state)
        {
            if (_animator == null) return;

            _animator.SetInteger("state", state);
        }
        
        /// <summary>
        /// Used for WaitAndGoMonster: fires the act trigger, then sets the state integer.
        /// </summary>
        void setActAndState(int state)
        {
            if (_animator == null) return;

            _animator.SetTrigger("act");
            _animator.SetInteger("state", state);
        }

        /// <summary>
        /// Only a GameObject with an HPBar child gets a bar; child 0 is the red part and child 1
        /// the green. onHit is registered only here, so a monster without a bar receives no hit
        /// callbacks from this view, including the shadow hiding on death.
        /// </summary>
        void setupHPBar() {
            Transform hpBarTransform = obj.transform.Find("HPBar");
            if (hpBarTransform == null) return;
            _hpBar = hpBarTransform.gameObject;
            _hpRed = _hpBar.transform.GetChild(0);
            _hpGreen = _hpBar.transform.GetChild(1);
            _hpBar.SetActive(false);
            _body.setFuncHit(onHit);
        }

        /// <summary>
        /// Clears the RollingStone, falling and animator fields first because setup works them out
        /// again from the body's type.
        /// </summary>
        void setup()
        {
            _rollingStone      = null;
            _prevIsFallingDown = false;
            _animator          = null;

            setupHPBar();

            BoxMonster boxMonster = _body as BoxMonster;
            if (boxMonster != null)
            {
                _animator = _obj.GetComponent<Animator>();
                boxMonster.setFuncState(setState);
            }

            ThreeStatesMonster threeStatesMonster = _body as ThreeStatesMonster;
            if (threeStatesMonster != null)
            {
                _animator = _obj.GetComponent<Animator>();
                threeStatesMonster.setFuncState(setState);
            }

            FourStatesMonster fourStatesMonster = _body as FourStatesMonster;
            if (fourStatesMonster != null)
            {
                _animator = _obj.GetComponent<Animator>();
                fourStatesMonster.setFuncState(setState);
            }

            // WaitAndGoMonster gets setActAndState and the other state-driven types get setState;
            // a body matching several of these types registers with each of them.
            WaitAndGoMonster waitAndGoMonster = _body as WaitAndGoMonster;
            if (waitAndGoMonster != null)
            {
                _animator = _obj.GetComponent<Animator>();
                waitAndGoMonster.setFuncState(setActAndState);
            }

            _fallingDownMonster = _body as FallingDownMonster;
            if (_fallingDownMonster != null)
            {
                // Starts as the opposite of the current value, so the first viewUpdate sees a
                // change and applies the shadow and jumping state.
                _prevIsFallingDown = !_fallingDownMonster.IsFallingDown;
                // For a RollingStone, child 1 is rewritten after setShadow: its sprite is cleared,
                // it is shown in white at z -0.01, and the Animator is kept for the jumping
                // parameter.
                if (_fallingDownMonster.Name == "RollingStone")
                {
                    Transform child1                = _obj.transform.GetChild(1);
                    child1.gameObject.SetActive(true);
                    child1.GetComponent<SpriteRenderer>().enabled
                                                    = true;
                    child1.GetComponent<SpriteRenderer>().sprite
                                                    = null;
                    child1.GetComponent<SpriteRenderer>().color
                                                    = Color.white;
                    child1.localPosition            = new Vector3(0, 0, -0.01f);
                    _rollingStone      = _fallingDownMonster as GroundMonster;
                    _animator          = _obj.GetComponent<Animator>();
                }
            }
        }

        /// <summary>
        /// A dead body hides its shadow and bar and stops. Otherwise hp is clamped at 0, and a
        /// hidden bar is shown only by a hit that leaves hp above 0.
        /// </summary>
        private void onHit(int hp, int hpmax) {
            if (_body.IsDead) {
                if (_shadowRenderer != null) {
                    _shadowRenderer.enabled = false;
                }
                if (_hpBar != null && _hpBar.activeSelf) {
                    _hpBar.SetActive(false);
                }
                return;
            }

            if (_hpBar == null) return;

            hp = Mathf.Max(hp, 0);
            if (_hpBar.activeSelf == false) {
                if (hp == 0) {
                    return;
                }
                _hpBar.SetActive(true);
            }

            // Green length is the remaining share of 30 units, truncated, and red fills the rest:
            // hp 7 of 20 gives 10.5, so 10 green and 20 red.
            int maxLength = 30;
            int length = (int)((float)hp/hpmax * maxLength);

            _hpGreen.localScale = new Vector3(length, 1, 1);
            _hpRed.localScale = new Vector3(maxLength - length, 1, 1);
        }
    }
}
