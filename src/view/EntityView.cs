/*
 * Base view for one entity GameObject: reset attaches the object and parent and activates it, then
 * sets the sprite, shadow and animation through overridable hooks, in that order.
 */
using UnityEngine;

namespace view
{
    public class EntityView : GroupItemView
    {
        /// <summary>
        /// Resource path read by setSprite; a subclass must set it before calling reset.
        /// </summary>
        protected string     _spriteFile;
        protected ViewParent _viewParent;

        public virtual void reset(GameObject obj, ViewParent viewParent)
        {
            base.reset(obj);
            _viewParent = viewParent;
            _obj.SetActive(true);
            // setShadow and setAnimation run after setSprite, so they can read the sprite already
            // placed on child 0.
            setSprite();
            setShadow();
            setAnimation();
        }
        
        public override void viewUpdate(float dt)
        {
        }

        /// <summary>
        /// Requires child 0 to carry a SpriteRenderer; resets its colour, position and scale so
        /// that no earlier values remain.
        /// </summary>
        protected virtual void setSprite()
        {
            Sprite spr = SpritesPool.loadSprite(_spriteFile);
            Transform child0 = _obj.transform.GetChild(0);
            child0.gameObject.SetActive(true);
            child0.GetComponent<SpriteRenderer>().sprite = spr;
            child0.GetComponent<SpriteRenderer>().color  = Color.white;
            child0.localPosition                         = Vector3.zero;
            child0.localScale                            = Vector3.one;
        }

        protected virtual void setShadow()
        {
        }
        
        protected virtual void setAnimation()
        {
        }
    }
}
