/*
 * Shows an Item body on a GameObject taken from a pool shared by all item views. reset picks the
 * sprite path from the item type and hands the object to the EntityView reset, which then calls
 * the shadow and animation hooks here. It also registers onGetItem with the body so that a pickup
 * plays a finishing animation. release deactivates the object and returns it to the pool.
 */
using UnityEngine;
using logic;
using misc;

namespace view
{
    public class ItemView : EntityView
    {
        /// <summary>
        /// Shared by all ItemViews and created on the first reset, with 30 inactive objects built
        /// up front from the BasicEntity prefab under /Entities.
        /// </summary>
        static ObjectPool<GameObject> _gameObjectPool = null;

        Item          _body;

        public ItemView()
        {
        }

        public virtual void reset(ViewParent viewParent, Item body)
        {
            if (_gameObjectPool == null)
            {
                _gameObjectPool = new ObjectPool<GameObject>(() =>
                {
                    GameObject newObj = GameObject.Instantiate<GameObject>(PrefabsHolder.GetPrefabs()["BasicEntity"]);
                    newObj.name = "Item";
                    newObj.SetActive(false);
                    newObj.transform.SetParent(GameObject.Find("/Entities").transform);
                    return newObj;
                });
                _gameObjectPool.reserve(30);
            }

            // _body and _spriteFile must be set before base.reset, because setSprite, setShadow
            // and setAnimation read them. Animated items start on their first frame, so type coin
            // gives stagedata/items/coin_0.
            _body = body;
            string sub = string.Empty;
            if (isAnimatedItem()) { sub = "_0"; }
            _spriteFile = "stagedata/items/" + body.getItemType().name + sub;

            base.reset(_gameObjectPool.getObject(), viewParent);
            
            _body.setFuncGetItem(onGetItem);
        }
        
        public override void viewUpdate(float dt)
        {
        }
        
        public override void release()
        {
            _obj.SetActive(false);
            _gameObjectPool.releaseObject(obj);
        }
        
        /// <summary>
        /// The small shadow is used when the item sprite is narrower than
        /// Common.smallItemPixelWidth or the type is bit, wing_s or ring_s followed by anything.
        /// </summary>
        protected override void setShadow()
        {
            Transform child1                = _obj.transform.GetChild(1);
            SpriteRenderer spr              = child1.gameObject.GetComponent<SpriteRenderer>();
            child1.localPosition            = new Vector3(0, -_body.Radius + 0f, 0);
            bool useSmallShadow = false;
            Transform child0 = _obj.transform.GetChild(0);
            if (child0.GetComponent<SpriteRenderer>().sprite != null)
            {
                if (child0.GetComponent<SpriteRenderer>().sprite.rect.size.x < Common.smallItemPixelWidth)
                {
                    useSmallShadow = true;
                }
            }
            string name = _body.getItemType().name;
            if (name == "bit" || name == "wing_s" || name.StartsWith("ring_s"))
            {
                useSmallShadow = true;
            }
            if (useSmallShadow)
            {
                spr.sprite  = SpritesPool.loadSprite("stagedata/entities/shadow-s-ETC");
            }
            else
            {
                spr.sprite = SpritesPool.loadSprite("stagedata/entities/shadow-ETC");
            }
            // The shadow shows only when getSub() is 0 and the datum for the current lane is not
            // LaneType.empty.
            spr.enabled                     = _body.getSub() == 0 && _body.getCurrentLaneDatum(_body.CurrentLane) != LaneType.empty;
        }
        
        /// <summary>
        /// Non-animated items all share the ItemBasic controller, while animated ones use the
        /// capitalised type name, so wing_b gives Wing_b. That name must exist in the controller
        /// table, since the table is indexed directly.
        /// </summary>
        protected override void setAnimation()
        {
            Animator anim = _obj.GetComponent<Animator>();
            string name = "ItemBasic";
            if (isAnimatedItem()) { 
                name = makeFirstLetterToUpper(_body.getItemType().name);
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
        /// Hides the shadow on child 1, then plays finishTarget when arg is 1 and finish for any
        /// other value.
        /// </summary>
        private void onGetItem(int arg)
        {
            Transform child1                = _obj.transform.GetChild(1);
            child1.gameObject.GetComponent<Renderer>().enabled = false;
            Animator anim = _obj.GetComponent<Animator>();
            string stateName = "finish";
            if (arg == 1) {
                stateName = "finishTarget";
            } 
            anim.Play(stateName);
        }

        /// <summary>
        /// Items with their own animation: coin, ring, bit, wing_s, wing_b, and names starting with
        /// ring_s or ring_b.
        /// </summary>
        private bool isAnimatedItem() {
            string name = _body.getItemType().name;
            if (name == "coin" || name == "ring" || name == "bit" || name == "wing_s" || name == "wing_b" || name.StartsWith("ring_s") || name.StartsWith("ring_b")) {
                return true;
            }
            return false;
        }

        /// <summary>
        /// null gives null. A string of two or more characters gets only its first letter
        /// upper-cased, so coin becomes Coin. A single character, or an empty string, is
        /// upper-cased whole.
        /// </summary>
        private string makeFirstLetterToUpper(string str) 
        {
            if (str == null) return null;
          
            if (str.Length > 1)
                return char.ToUpperInvariant(str[0]) + str.Substring(1);
      
            return str.ToUpperInvariant();
        }
    }
}
