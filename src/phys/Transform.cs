/*
 * Holds a mutable placement by reference, so every holder of one instance sees its changes.
 * setFromTwoWithoutZ mixes two placements into this one, and addPositionFrom shifts it by
 * another's position.
 */
using UnityEngine;

namespace phys
{
    /// <summary>
    /// 位置・回転・拡大率。BodyState が中身を書き換えるので、identity は毎回新しいものを返します。
    /// </summary>
    public class Transform
    {
        public Vector3 position;
        public Quaternion rotation;
        public Vector3 scale;

        public Transform(Vector3 position, Quaternion rotation, Vector3 scale)
        {
            this.position = position;
            this.rotation = rotation;
            this.scale = scale;
        }

        public static Transform identity
        {
            get { return new Transform(Vector3.zero, Quaternion.identity, Vector3.one); }
        }

        /// <summary>
        /// x, y と拡大率は rateA * a + rateB * b、z と回転は a のまま。
        /// </summary>
        public void setFromTwoWithoutZ(float rateA, Transform a, float rateB, Transform b)
        {
            // With rateA 0.25 and a.x 4, and rateB 0.75 and b.x 8, x becomes 1 + 6 = 7. The rates
            // are not required to add up to 1.
            position = new Vector3(
                a.position.x * rateA + b.position.x * rateB,
                a.position.y * rateA + b.position.y * rateB,
                a.position.z);
            rotation = a.rotation;
            scale = a.scale * rateA + b.scale * rateB;
        }

        public void addPositionFrom(Transform t)
        {
            // Only the position moves; rotation and scale stay as they are.
            position += t.position;
        }
    }
}
