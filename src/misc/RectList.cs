/*
 * A list of UI rectangles that can be hit-tested together against one point.
 */
namespace misc
{
    using System;
    using System.Collections.Generic;
    using UnityEngine;

    public class RectList : List<RectTransform>
    {
        public bool containsPoint(Vector3 point)
        {
            for (int i = 0; i < base.Count; i++)
            {
                RectTransform t = base[i];
                // Subtracting the transform's world position makes the point pivot-relative, which
                // is how rect is expressed. Rotation and scale are not applied, z is ignored, and
                // an empty list yields false.
                if (t.rect.Contains(point - t.transform.position))
                {
                    return true;
                }
            }
            return false;
        }
    }
}
