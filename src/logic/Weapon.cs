/*
 * Base for pet weapons: it holds the stage, declares per-step update and attack, and exposes the
 * usable, reach and prepared state that subclasses set.
 */
using UnityEngine;

namespace logic
{
	public abstract class Weapon
	{
        protected Stage _stage;

        public abstract void update(uint seq);
        public abstract bool attack();

        public Weapon(Stage stage)
        {
            _stage = stage;
        }

        public bool IsUsable { get; protected set; }
        public float Reach { get; protected set; }
        public bool IsPrepared { get; protected set; }
	}
}
