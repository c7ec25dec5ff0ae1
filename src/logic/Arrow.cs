/*
 * A weapon whose update does nothing and whose attack always fails, returning false.
 */
using UnityEngine;

namespace logic
{
    public class Arrow : Weapon
    {
        public Arrow(Stage stage) : base(stage)
        {
        }

        public override void update(uint seq)
        {
        }

        public override bool attack()
        {
            return false;
        }
    }
}
