/*
 * Holds one physics object's id and its state, whose transform is the object's placement. reset
 * reuses the object under a new id and makes it the owner of its state. The position and scale
 * setters write into that shared transform, and update and release do nothing here.
 */
using UnityEngine;

namespace phys
{
    /// <summary>
    /// 物理世界の一つの物体。BodyState の transform をそのまま自分の Transform として使います。
    /// </summary>
    public class Body
    {
        public BodyId BodyId;
        public BodyState BodyState = new BodyState();

        public Transform Transform
        {
            get { return BodyState.transform; }
        }

        /// <summary>
        /// 新しい ID で使い直します。位置は identity に戻り、状態の持ち主は自分になります。
        /// </summary>
        public void reset(BodyId id)
        {
            BodyId = id;
            BodyState.reset();
            // This is set after BodyState.reset. GroupView compares this owner with the body it
            // made an item for, to tell a body replaced under the same id from the one it already
            // shows.
            BodyState.owner = this;
        }

        public void setPos(Vector3 pos)
        {
            Transform.position = pos;
        }

        public void setPosX(float x)
        {
            var pos = Transform.position;
            pos.x = x;
            Transform.position = pos;
        }

        public void setPosY(float y)
        {
            var pos = Transform.position;
            pos.y = y;
            Transform.position = pos;
        }

        public void setPosZ(float z)
        {
            var pos = Transform.position;
            pos.z = z;
            Transform.position = pos;
        }

        public void setScale(float scale)
        {
            // All three axes get the one factor, so 2 gives (2, 2, 2).
            Transform.scale = new Vector3(scale, scale, scale);
        }

        public virtual void update(uint seq)
        {
        }

        public virtual void release()
        {
        }
    }
}
