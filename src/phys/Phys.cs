/*
 * Keeps bodies in arrays of groups indexed by group id, advances them each step, and records a
 * snapshot of their body states after each step. World owns MaxGID Groups and three State objects,
 * and it rotates the three States on each update. The groups advance their bodies and apply
 * deferred erasures, then the recycled State copies every body's BodyState into pooled per-group
 * dictionaries. A State can also be rebuilt as a weighted blend of two other States, or shifted by
 * a transform. Erasing a body is deferred: eraseBody only marks an id, and the body is released
 * and removed at the end of the next Group.update.
 */
using System;
using System.Collections.Generic;
using misc;
using Math = System.Math;

namespace phys
{
    /// <summary>
    /// BodyId のリストをメンバーに持ち、Body の更新、生成、破棄をおこなうグループです。
    /// </summary>
    public class Group
    {
        /// <summary>
        /// Bodies keyed by the numeric value of their BodyId; add, lookup and removal all cast the
        /// id to uint.
        /// </summary>
        private Dictionary<uint, Body> _bodies = new Dictionary<uint, Body>();

        /// <summary>
        /// Ids marked by eraseBody. Their bodies stay in _bodies until the end of the next update,
        /// but getBody already treats them as absent.
        /// </summary>
        private HashSet<BodyId> _bodiesToBeErased = new HashSet<BodyId>();

        public Group()
        {
        }

        /// <summary>
        /// 状態を更新します。
        /// </summary>
        public void update(uint seq)
        {
            // Every stored body is updated, including ones marked for erasure this step; null
            // values are skipped.
            var iter = _bodies.GetEnumerator();
            while (iter.MoveNext())
            {
                var body = iter.Current.Value;
                if (body != null)
                {
                    body.update(seq);
                }
            }

            // Erasure runs after the update loop because removing entries from a Dictionary while
            // enumerating it makes the enumerator throw InvalidOperationException.
            var iter_erase = _bodiesToBeErased.GetEnumerator();
            while (iter_erase.MoveNext())
            {
                var id = iter_erase.Current;
                Body body;
                // An id that was marked but never stored is dropped from the set without a release
                // call.
                if (_bodies.TryGetValue((uint)id, out body))
                {
                    body.release();
                }
                _bodies.Remove((uint)id);
            }

            _bodiesToBeErased.Clear();
        }

        /// <summary>
        /// すでに消去予定であった Body と同じ ID の場合は、古い Body を解放して置き換えます。
        /// 戻り値は保存された場合は true
        /// </summary>
        public bool addBody(Body body)
        {
            // There are three outcomes. A new id is stored and returns true. An id pending erasure
            // has its old body released and replaced, and its mark is cleared so the new body
            // survives the next update; this also returns true. An id held by a live body is left
            // untouched, the passed body is not stored, and the method returns false.
            var id = body.BodyId;
            if (_bodies.ContainsKey((uint)id))
            {
                if (_bodiesToBeErased.Contains(id))
                {
                    _bodies[(uint)id].release();
                    _bodies[(uint)id] = body;
                    _bodiesToBeErased.Remove(id);
                    return true;
                }
                return false;
            }
            else
            {
                _bodies.Add((uint)id, body);
                return true;
            }
        }

        public Body getBody(BodyId id)
        {
            // Marked bodies read as missing even though they remain in _bodies until the next
            // update.
            if (_bodiesToBeErased.Contains(id))
            {
                return null;
            }

            Body body;
            if (_bodies.TryGetValue((uint)id, out body))
            {
                return body;
            }
            else
            {
                return null;
            }
        }

        public void eraseBody(BodyId id)
        {
            // Only marks the id; release and removal happen in update. Erasing the same id twice
            // in one step adds nothing, because the set ignores duplicates.
            _bodiesToBeErased.Add(id);
        }

        public void eraseAll()
        {
            // Releases every body, including marked ones, then replaces both collections so no
            // pending mark survives.
            foreach (var item in _bodies)
            {
                item.Value.release();
            }

            _bodies = new Dictionary<uint, Body>();
            _bodiesToBeErased = new HashSet<BodyId>();
        }

        public void release()
        {
            eraseAll();
        }

        /// <summary>
        /// Exposes the live dictionary, which includes bodies marked for erasure; State.update
        /// reads it directly.
        /// </summary>
        public Dictionary<uint, Body> Bodies
        {
            get
            {
                return _bodies;
            }
        }
    }

    /// <summary>
    /// Group の集合、および更新の際の参照座標の集合。
    /// 更新するために、直前の座標をコピーしたメンバ変数を持っている。
    /// また、ローカル座標を参照座標に応じてスライドできる関数を持つ。
    /// </summary>
    public class State
    {
        public class BodyStates : Dictionary<uint, BodyState>
        {
            public BodyStates() : base() { }
        }

        private uint _sequence;
        /// <summary>
        /// One dictionary per group id, created lazily by getBodyState; a slot stays null until
        /// that group first gets a state.
        /// </summary>
        private BodyStates[] _groupStates = new BodyStates[World.MaxGID];
        /// <summary>
        /// BodyState objects are recycled: clearGroupStates returns them here and getBodyState
        /// draws from here. A BodyState read from this State may therefore hold another body's data
        /// after the next update or updateFromStates.
        /// </summary>
        private ObjectPool<BodyState> _bodyStatePool = new ObjectPool<BodyState>();

        public State()
        {
            _sequence = 0;
        }

        /// <summary>
        /// T * baseState + (1 - T) * subState，ただし Absolute な座標は baseState から上書きコピー。
        /// </summary>
        public void updateFromStates(float baseRate, State baseState, State subState)
        {
            // Clamps baseRate to [0, 1], so 1.4 becomes 1 and -0.2 becomes 0. With baseRate 0.25,
            // subRate is 0.75, and the blend weights base by 0.25 and sub by 0.75.
            baseRate = Math.Max(baseRate, 0);
            baseRate = Math.Min(1, baseRate);

            var subRate = 1 - baseRate;
            // The result takes the later of the two sequence numbers.
            _sequence = Math.Max(baseState._sequence, subState._sequence);
            // Previous contents go back to the pool before the rebuild.
            clearGroupStates();

            // Only bodies present in baseState appear in the result; bodies found only in subState
            // are dropped.
            for (var gid = 0; gid < baseState._groupStates.Length; gid++)
            {
                var baseStates = baseState._groupStates[gid];
                if (baseStates == null)
                {
                    continue;
                }

                var useGid = gid;

                var baseIter = baseStates.GetEnumerator();
                while (baseIter.MoveNext())
                {
                    var id = (BodyId)baseIter.Current.Key;

                    var baseStt = baseIter.Current.Value;

                    var baseTransform = baseStt.transform;

                    var subStates = subState._groupStates[useGid];

                    if (subStates == null)
                    {
                        var stt = getBodyState(useGid, id);
                        stt.copyFrom(baseStt);
                    }
                    else
                    {
                        BodyState subStt;
                        // The base state is copied unchanged when it is absolute or when sub lacks
                        // this body; a blend happens only when both have it.
                        if (baseStt.AbsoluteTransform || !subStates.TryGetValue((uint)id, out subStt))
                        {
                            var stt = getBodyState(useGid, id);
                            stt.copyFrom(baseStt);
                        }
                        else
                        {
                            var subTransform = subStt.transform;

                            var stt = getBodyState(useGid, id);
                            // In the blended case only the transform and owner are written, unlike
                            // copyFrom in the other branches.
                            stt.transform.setFromTwoWithoutZ(baseRate, baseTransform, subRate, subTransform);
                            stt.owner = baseStt.owner;
                        }
                    }
                }
            }
        }

        public void update(uint seq, Group[] groups)
        {
            // Rebuilds from scratch on each call: pooled states are returned, then one state is
            // filled per body in each non-null group.
            _sequence = seq;
            clearGroupStates();

            for (var gid = 0; gid < groups.Length; gid++)
            {
                if (groups[gid] == null)
                {
                    continue;
                }

                var iter = groups[gid].Bodies.GetEnumerator();

                while (iter.MoveNext())
                {
                    var id = iter.Current.Key;

                    var body = iter.Current.Value;

                    var stt = getBodyState(gid, (BodyId)id);

                    stt.copyFrom(body.BodyState);
                    // The body's absolute flag is carried into this snapshot and then cleared on
                    // the body itself.
                    body.BodyState.resetAbsoluteTransform();
                }
            }
        }

        /// <summary>
        /// A missing group or body yields Transform.identity instead of null.
        /// </summary>
        public Transform getTransformById(GroupId gid, BodyId id)
        {
            var state = getBodyStateById(gid, id);

            if (state == null)
            {
                return Transform.identity;
            }

            return state.transform;
        }

        public BodyState getBodyStateById(GroupId gid, BodyId id)
        {
            // gid is used as an array index, so a value at or above the array length throws
            // IndexOutOfRangeException.
            var dic = _groupStates[(uint)gid];
            if (dic == null)
            {
                return null;
            }

            BodyState state;
            if (!dic.TryGetValue((uint)id, out state))
            {
                return null;
            }

            return state;
        }

        /// <summary>
        /// Returns the live dictionary, which is cleared and refilled on this State's next update.
        /// </summary>
        public BodyStates getBodyStates(GroupId gid)
        {
            var dic = _groupStates[(uint)gid];
            if (dic == null)
            {
                return null;
            }

            return dic;
        }

        public uint Sequence
        {
            get
            {
                return _sequence;
            }
        }

        public void addTransformToAll(Transform t)
        {
            for (var gidInt = 0; gidInt < _groupStates.Length; gidInt++)
            {
                var dic = _groupStates[gidInt];
                if (dic == null)
                {
                    continue;
                }

                var iter = dic.GetEnumerator();
                while (iter.MoveNext())
                {
                    var state = iter.Current.Value;
                    state.transform.addPositionFrom(t);
                }
            }
        }

        public void addTransform(GroupId gid, BodyId id, Transform t)
        {
            var transform = getTransformById(gid, id);
            transform.addPositionFrom(t);
        }

        /// <summary>
        /// The dictionaries are cleared, not discarded, so their storage is reused across updates.
        /// </summary>
        private void clearGroupStates()
        {
            for (var gidInt = 0; gidInt < _groupStates.Length; gidInt++)
            {
                var dic = _groupStates[gidInt];
                if (dic == null)
                {
                    continue;
                }

                var iter = dic.GetEnumerator();
                while (iter.MoveNext())
                {
                    var state = iter.Current.Value;
                    _bodyStatePool.releaseObject(state);
                }
                dic.Clear();
            }
        }

        /// <summary>
        /// Returns the existing state for the id if there is one, otherwise a pooled one; callers
        /// overwrite it with copyFrom or a blend.
        /// </summary>
        private BodyState getBodyState(int gid, BodyId id)
        {
            if (_groupStates[gid] == null)
            {
                _groupStates[gid] = new BodyStates();
            }

            BodyState bodyState;
            var dic = _groupStates[gid];
            if (!dic.TryGetValue((uint)id, out bodyState))
            {
                bodyState = _bodyStatePool.getObject();
                dic.Add((uint)id, bodyState);
            }
            return bodyState;
        }
    }

    public class World
    {
        /// <summary>
        /// Sizes World._groups and State._groupStates when each object is constructed; changing it
        /// later does not resize arrays that already exist.
        /// </summary>
        public static int MaxGID = 5;

        private State _currentState = new State();

        private State _previousState = new State();

        private State _oldState = new State();

        /// <summary>
        /// The constructor fills every slot, so release calls each group without a null check.
        /// </summary>
        private Group[] _groups = new Group[MaxGID];

        public World()
        {
            for (var gid = 0; gid < _groups.Length; gid++)
            {
                _groups[gid] = new Group();
            }
        }

        /// <summary>
        /// Sequence 0 only snapshots the groups into the current state, without rotating states or
        /// advancing bodies. Any other sequence rotates the three States, advances the groups
        /// unless paused, then snapshots into the reused State. For example, with A, B and C as
        /// current, previous and old: after one call previous is A, old is B, and C is overwritten
        /// as the new current.
        /// </summary>
        public void update(uint seq, bool isPaused)
        {
            if (seq == 0)
            {
                _currentState.update(0, _groups);
                return;
            }

            var reusedState = _oldState;
            _oldState = _previousState;
            _previousState = _currentState;

            // While paused, bodies are not advanced, but a new snapshot is still taken below.
            if (!isPaused)
            {
                for (var gid = 0; gid < _groups.Length; gid++)
                {
                    var group = _groups[gid];
                    if (group == null)
                    {
                        continue;
                    }

                    group.update(seq);
                }
            }

            _currentState = reusedState;
            _currentState.update(seq, _groups);
        }

        public void release()
        {
            for (var gid = 0; gid < _groups.Length; gid++)
            {
                _groups[gid].release();
            }
        }

        public Group getGroup(GroupId gid)
        {
            return _groups[(uint)gid];
        }

        public State CurrentState
        {
            get
            {
                return _currentState;
            }
        }

        public State PreviousState
        {
            get
            {
                return _previousState;
            }
        }
    }
}
