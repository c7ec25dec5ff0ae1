/*
 * Keeps one GroupItemView for each body of a phys group as the camera's render state shows it:
 * a new body gets makeObject, a body that is gone (or replaced under the same id) gets
 * removeObject and release, and every shown object takes its body's place from the render state.
 */
using System.Collections.Generic;
using UnityEngine;
using logic;
using phys;

namespace view
{
    public class GroupView : View
    {
        protected ViewParent _parent;
        protected Platform _platform;
        /// <summary>
        /// Items now shown, by body id; only viewUpdate and releaseGameObjects fill or empty it.
        /// </summary>
        protected Dictionary<BodyId, GroupItemView> _aliveGameObjects = new Dictionary<BodyId, GroupItemView>();

        private GroupId _gid;
        /// <summary>
        /// The body each shown item was made for, so a new body reusing the same id is seen as a
        /// replacement.
        /// </summary>
        private Dictionary<BodyId, Body> _owners = new Dictionary<BodyId, Body>();
        /// <summary>
        /// Ids are collected here first because _aliveGameObjects cannot change while it is
        /// enumerated; the list is cleared after each use.
        /// </summary>
        private List<BodyId> _gone = new List<BodyId>();

        public GroupView(ViewParent parent, object logic, GroupId gid)
            : base(parent, logic)
        {
            _parent = parent;
            _platform = (Platform)logic;
            _gid = gid;
        }

        public override void releaseGameObjects()
        {
            foreach (var pair in _aliveGameObjects)
            {
                // removeObject is called before release, which in the base GroupItemView clears
                // obj.
                removeObject(pair.Key, pair.Value.obj);
                pair.Value.release();
            }
            _aliveGameObjects.Clear();
            _owners.Clear();
        }

        public override void viewUpdate(float dt)
        {
            State.BodyStates states = _platform.Camera.StateForRender.getBodyStates(_gid);

            foreach (var pair in _aliveGameObjects)
            {
                BodyState state;
                // An item goes when its group has no states, its id has no state, or the state's
                // owner is no longer the body the item was made for.
                if (states == null || !states.TryGetValue((uint)pair.Key, out state) || getOwner(state, pair.Key) != _owners[pair.Key])
                {
                    _gone.Add(pair.Key);
                }
            }
            foreach (BodyId id in _gone)
            {
                GroupItemView gone = _aliveGameObjects[id];
                removeObject(id, gone.obj);
                gone.release();
                _aliveGameObjects.Remove(id);
                _owners.Remove(id);
            }
            _gone.Clear();

            // With no states, every item was dropped above, so nothing is left to add or place.
            if (states == null)
            {
                return;
            }

            foreach (var pair in states)
            {
                BodyId id = (BodyId)pair.Key;
                GroupItemView item;
                if (!_aliveGameObjects.TryGetValue(id, out item))
                {
                    Body body = getOwner(pair.Value, id);
                    if (body == null)
                    {
                        // Without a body the id is skipped this frame and tried again on the next.
                        continue;
                    }
                    item = makeObject(body, false);
                    if (item == null)
                    {
                        // makeObject may return null, as the base version does; the id then stays
                        // unshown and is retried every frame.
                        continue;
                    }
                    _aliveGameObjects.Add(id, item);
                    _owners.Add(id, body);
                }

                // Every shown item, new or old, takes position, rotation and scale from the render
                // state each frame.
                var place = pair.Value.transform;
                var tr = item.obj.transform;
                tr.position = place.position;
                tr.rotation = place.rotation;
                tr.localScale = place.scale;
                item.viewUpdate(dt);
            }
        }

        protected virtual void removeObject(BodyId id, GameObject obj)
        {
        }

        protected virtual GroupItemView makeObject(Body body, bool forPreload)
        {
            return null;
        }

        private Body getOwner(BodyState state, BodyId id)
        {
            // Prefers the owner stored in the state and falls back on the platform's lookup by
            // group and id.
            return state.owner != null ? state.owner : _platform.getBody(_gid, id);
        }
    }
}
