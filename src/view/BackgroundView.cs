/*
 * Scrolls background layers with parallax and swaps their sprites as the hero moves through the
 * stage. The constructor collects each child of /Background as a Layer with left and right
 * renderers. setPosBGs builds an ordered list of position entries, each holding sprites and
 * distances. Each frame, updateLayers picks the entry for the hero's unit position, loads its
 * sprites into the layers and starts them dark. viewUpdate then scrolls each active layer by the
 * camera's travel over the layer's distance, moving its brightness toward full, or toward zero
 * just before the next change.
 */
using logic;
using UnityEngine;
using System.Collections.Generic;

namespace view
{
    /// <summary>
    /// 背景画像のレイヤーの view を表します。
    /// </summary>
    public class BackgroundView : View
    {
        /// <summary>
        /// One layer's sprite and parallax distance within a position entry.
        /// </summary>
        private class SpritesDist
        {
            public Sprite sprite;
            public float dist;

            public SpritesDist()
            {
            }
        }
        /// <summary>
        /// Unit position from which a set of layer sprites applies; updateLayers steps through
        /// entries in the order they were added.
        /// </summary>
        private class PosSpritesDist
        {
            public uint pos;
            public List<SpritesDist> spritesDists = new List<SpritesDist>();
            public PosSpritesDist()
            {
            }
        }

        private static readonly float fadeTime = 1f;
        /// <summary>
        /// How many units before the next entry's position the layers begin fading out.
        /// </summary>
        private static readonly uint fadeOutUnitInterval = 10;

        private Platform _platform;

        private List<Layer> _layers = new List<Layer>();

        private List<PosSpritesDist> _posSpritesDists = new List<PosSpritesDist>();
        /// <summary>
        /// Index of the active entry; -1 means none is chosen yet, and the first updateLayers call
        /// selects entry 0.
        /// </summary>
        private int _posIndex = -1;

        /// <summary>
        /// Recomputed by updateLayers each frame; true only while the hero is within
        /// fadeOutUnitInterval of the next entry.
        /// </summary>
        private bool _fadeOut;

        public class Layer
        {
            public Transform transform;
            public SpriteRenderer leftRenderer;
            public SpriteRenderer rightRenderer;
            public Vector3 initialPos;
            public float distance;
            public bool on;
            public float alpha;

            public Layer()
            {
            }
        };

        public BackgroundView(ViewParent parent, object logic)
            : base(parent, logic)
        {
            _platform = (Platform)logic;

            GameObject parentObj = GameObject.Find("/Background");
            if (parentObj == null)
            {
                return;
            }

            foreach (Transform child in parentObj.transform)
            {
                GameObject layerObject = child.gameObject;

                var l = new Layer();
                l.leftRenderer = child.Find("left").GetComponent<SpriteRenderer>();
                l.rightRenderer = child.Find("right").GetComponent<SpriteRenderer>();
                var trans = layerObject.GetComponent<Transform>();
                l.transform = trans;
                l.initialPos = trans.position;
                l.distance = 1;
                l.alpha = 1;

                // Each layer starts hidden until updateLayers assigns it a sprite.
                setLayerSprite(l, null);

                _layers.Add(l);
            }
        }

        public void setPosBGs(logic.level.StageConfig.PosBGs posBGs)
        {
            Stage stage = _platform as Stage;

            for (int i = 0; i < posBGs.Count; i++)
            {
                var posBG = posBGs[i];
                int pos;
                // When the platform is a Stage, negative positions count back from the stage end,
                // so -50 with StageLength 300 gives 250. Results below zero clamp to 0.
                if (stage != null && posBG.pos < 0)
                {
                    pos = stage.Game.StageLength + posBG.pos;
                }
                else
                {
                    pos = posBG.pos;
                }

                if (pos < 0)
                {
                    pos = 0;
                }

                addLayers((logic.UnitPos)(uint)pos, posBG.bgLayers);
            }
        }

        public override void releaseGameObjects()
        {
            foreach (var l in _layers)
            {
                l.transform.position = l.initialPos;
                setLayerSprite(l, null);
            }

            _posSpritesDists = new List<PosSpritesDist>();
            _posIndex = -1;
        }

        public override void viewUpdate(float dt)
        {
            updateLayers();

            phys.Transform tran = _platform.Camera.Transform;
            float x = tran.position.x - logic.Common.cameraInitialPosX;

            foreach (var l in _layers)
            {
                if (!l.on)
                {
                    continue;
                }

                // The offset is the camera's travel divided by the layer distance, wrapped into
                // one camera width. With x 50, distance 2 and cameraWidth 20, 25 wraps to 5,
                // giving offset -5. A larger distance scrolls more slowly.
                float offset = -Mathf.Repeat(x / l.distance, logic.Common.cameraWidth);

                l.transform.position = new Vector3(l.initialPos.x + offset, l.initialPos.y, l.initialPos.z);

                if (_fadeOut)
                {
                    if (l.alpha > 0)
                    {
                        // Alpha moves by dt / fadeTime per frame, so a full fade takes fadeTime,
                        // which is 1 second.
                        setLayerAlpha(l, Mathf.Max(0, l.alpha - (dt / fadeTime)));
                    }
                }
                else
                {
                    if (l.alpha < 1)
                    {
                        setLayerAlpha(l, Mathf.Min(1, l.alpha + (dt / fadeTime)));
                    }
                }
            }
        }

        public override void pause()
        {
        }

        public override void resume()
        {
        }

        private void addLayers(logic.UnitPos pos, logic.level.StageConfig.BGLayers layers)
        {
            // A new entry is appended only if it differs from the last one: a layer's distance or
            // sprite differs, or the new list is longer. A list equal to the last entry, or to a
            // prefix of it, is dropped.
            if (_posSpritesDists.Count > 0)
            {
                var back = _posSpritesDists[_posSpritesDists.Count - 1];
                var back_s = back.spritesDists;

                bool needNew = false;
                int j = 0;
                foreach (var l in layers)
                {
                    if (j >= back_s.Count)
                    {
                        needNew = true;
                        break;
                    }

                    var back_l = back_s[j];
                    if (back_l.dist != l.distance || back_l.sprite != SpritesHolder.GetSprites()["backgrounddata/" + l.spriteName])
                    {
                        needNew = true;
                        break;
                    }
                    j++;
                }

                if (!needNew)
                {
                    return;
                }
            }

            var newPosSpritesDist = new PosSpritesDist();
            newPosSpritesDist.pos = (uint)pos;

            foreach (var l in layers)
            {
                var sd = new SpritesDist();
                sd.dist = l.distance;
                sd.sprite = SpritesHolder.GetSprites()["backgrounddata/" + l.spriteName];
                newPosSpritesDist.spritesDists.Add(sd);
            }
            _posSpritesDists.Add(newPosSpritesDist);
        }

        private void setLayerSprite(Layer l, Sprite sprite)
        {
            // A null sprite hides the layer and any other sprite shows it; either way, alpha and
            // colour reset to full white.
            bool on = sprite != null;

            l.on = on;
            l.alpha = 1;

            foreach (var child in l.transform)
            {
                var renderer = ((Transform)child).GetComponent<SpriteRenderer>();
                renderer.sprite = sprite;
                renderer.enabled = on;
                renderer.color = Color.white;
            }
        }

        private void setLayerAlpha(Layer l, float alpha)
        {
            // Skips rewriting the colours when the value is unchanged.
            if (alpha == l.alpha)
            {
                return;
            }

            l.alpha = alpha;
            // The alpha goes into the RGB channels of an opaque colour, so a fade darkens toward
            // black rather than turning transparent.
            l.leftRenderer.color = new Color(alpha, alpha, alpha);
            l.rightRenderer.color = new Color(alpha, alpha, alpha);
        }

        private void updateLayers()
        {
            var hero = _platform.Hero;
            var pos = hero.CurrentUnitPos;

            var changed = false;

            // Fade-out is recomputed every frame and set only in the approach branch below.
            _fadeOut = false;
            if (_posIndex == -1)
            {
                _posIndex = 0;
                changed = true;
            }
            else if (_posIndex + 1 < _posSpritesDists.Count)
            {
                var posNext = _posSpritesDists[_posIndex + 1].pos;
                if (posNext <= (uint)pos)
                {
                    _posIndex++;
                    changed = true;
                }
                else if (posNext - fadeOutUnitInterval <= (uint)pos)
                {
                    _fadeOut = true;
                }
            }
            else if (_posIndex > 0)
            {
                var posPre = _posSpritesDists[_posIndex].pos;
                if (posPre > (uint)pos)
                {
                    _posIndex--;
                    changed = true;
                }
            }

            // On a change, layers take the entry's sprites in order at alpha 0, so viewUpdate
            // fades them in. Layers beyond the entry's count are hidden, and sprites beyond the
            // layer count are ignored.
            if (changed)
            {
                var spritesDists = _posSpritesDists[_posIndex].spritesDists;
                int i = 0;
                foreach (var sd in spritesDists)
                {
                    if (i >= _layers.Count)
                    {
                        break;
                    }
                    var l = _layers[i];

                    l.distance = sd.dist;
                    setLayerSprite(l, sd.sprite);
                    setLayerAlpha(l, 0);
                    i++;
                }
                for (; i < _layers.Count; i++)
                {
                    var l = _layers[i];
                    setLayerSprite(l, null);
                }
            }
        }
    }
}
