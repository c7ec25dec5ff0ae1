/*
 * UI helpers: icon lookup by entity kind through SpritesPool, button wiring by object or by scene
 * name, and a background layer that wraps its scroll offset into an endless parallax strip.
 */
namespace misc
{
    using UnityEngine;
    using UnityEngine.Events;
    using UnityEngine.UI;
    using view;

    public static class ViewHelper
    {
        /// <summary>
        /// Unknown types return null, and flatCoin only matters for "coin".
        /// </summary>
        public static Sprite getEntityIcon(string type, string name, bool flatCoin)
        {
            Sprite sprite = null;
            string path = string.Empty;
            if (type == "monster")
            {
                path = "stagedata/entities/" + name;
                sprite = SpritesPool.loadSprite(path);
                if (sprite == null)
                {
                    // Monster sprites fall back to the same path with an "Icon" suffix; item
                    // sprites below fall back to a "_0" suffix.
                    sprite = SpritesPool.loadSprite(path + "Icon");
                }
                return sprite;
            }
            if (type == "item")
            {
                path = "stagedata/items/" + name;
                sprite = SpritesPool.loadSprite(path);
                if (sprite == null)
                {
                    sprite = SpritesPool.loadSprite(path + "_0");
                }
                return sprite;
            }
            if (type == "coin")
            {
                path = !flatCoin ? "interfacedata/coinicon" : "interfacedata/coinicon_flat";
                sprite = SpritesPool.loadSprite(path);
                return sprite;
            }
            if (type == "time")
            {
                sprite = SpritesPool.loadSprite("interfacedata/clock");
            }
            return sprite;
        }

        public static GameObject setupButton(string name, UnityAction call)
        {
            // GameObject.Find only sees active objects, so an inactive or missing button returns
            // null and gets no listener.
            GameObject buttonObject = GameObject.Find(name);
            if (buttonObject == null)
            {
                return null;
            }
            setupButton(buttonObject, call);
            return buttonObject;
        }

        public static void setupButton(GameObject obj, UnityAction call)
        {
            Button button = obj.GetComponent<Button>();
            // Clearing first means a repeated setup replaces the handler instead of stacking a
            // second one. Listeners set in the Inspector are not removed by RemoveAllListeners,
            // and the object must carry a Button.
            button.onClick.RemoveAllListeners();
            button.onClick.AddListener(call);
        }

        /// <summary>
        /// Holds one background layer's scroll state; reset must be called before update.
        /// </summary>
        public class ParallaxBGLayer
        {
            private float width;
            private float x;
            private float speedX;
            private Transform tr;

            public void reset(Transform tr, float width, float x, float speedX)
            {
                this.tr = tr;
                this.width = width;
                this.x = x;
                this.speedX = speedX;
            }

            public void update(float dt)
            {
                this.x += dt * this.speedX;
                // Mathf.Repeat wraps the offset into [0, width), so the layer's x runs from
                // width/2 down towards -width/2 and then jumps back. For example, width 20 and x
                // 25 give 10 - 5 = 5, and a positive speedX scrolls left.
                float offset = -Mathf.Repeat(this.x, this.width);
                this.tr.position = new Vector3((this.width / 2f) + offset, this.tr.position.y, this.tr.position.z);
            }
        }
    }
}
