/*
 * Keeps a body's per-frame placement; copyFrom mirrors another state's transform, owner and
 * absolute flag, while reset restores identity with no owner and clears the flag.
 */
namespace phys
{
    public class BodyState
    {
        /// <summary>
        /// Rises in every constructor and falls only in the finalizer, so it counts instances not
        /// yet collected.
        /// </summary>
        static uint objCnt = 0;
        public BodyState() {objCnt++;}
        ~BodyState(){objCnt--;}

        public Body owner;
        public Transform transform = Transform.identity;
        private bool _absoluteTransform = false;

        public bool AbsoluteTransform
        {
            get
            {
                return _absoluteTransform;
            }
        }
        public void copyFrom(BodyState bs){
            this.transform.position = bs.transform.position;
            this.transform.rotation = bs.transform.rotation;
            this.transform.scale = bs.transform.scale;
            this.owner = bs.owner;
            this._absoluteTransform = bs._absoluteTransform;
        }
        /// <summary>
        /// Chaining to this() keeps copies in the live count.
        /// </summary>
        public BodyState(BodyState bs) : this() {copyFrom(bs);}

        public void reset()
        {
            transform = Transform.identity;
            _absoluteTransform = false;
            owner = null;
        }

        /// <summary>
        /// Stays set until resetAbsoluteTransform or reset clears it.
        /// </summary>
        public void toggleOnAbsoluteTransformForThisFrame()
        {
            _absoluteTransform = true;
        }

        public void resetAbsoluteTransform()
        {
            _absoluteTransform = false;
        }
    }
}
