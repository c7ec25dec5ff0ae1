/*
 * Looks sprites up by path ("stagedata/items/coin") in the scene's SpritesHolder; an unknown path
 * (or a holder that has not started yet) gives null, which callers use to fall back on another name.
 */
using UnityEngine;

namespace view
{
    public static class SpritesPool
    {
        public static Sprite loadSprite(string path)
        {
            var sprites = SpritesHolder.GetSprites();
            Sprite sprite;
            if (sprites == null || path == null || !sprites.TryGetValue(path, out sprite))
            {
                return null;
            }
            return sprite;
        }
    }
}
