/*
 * The scene object shown for one body of a phys group.
 */
using UnityEngine;

namespace view
{
    public class GroupItemView
    {
        protected GameObject _obj;

        public GameObject obj
        {
            get { return _obj; }
        }

        public void reset(GameObject obj)
        {
            _obj = obj;
        }

        public virtual void viewUpdate(float dt)
        {
        }

        public virtual void release()
        {
            _obj = null;
        }
    }
}
