using phys;

namespace logic {
	// Body ids of the named bodies of the basic group. Lanes and walls take lane + floor and
	// wall + floor; entities and effects live in their own groups with their own counters.
	public static class ID {
		public static readonly BodyId hero = (BodyId)1;
		public static readonly BodyId pet = (BodyId)2;
		public static readonly BodyId camera = (BodyId)3;
		public const uint lane = 100;
		public const uint wall = 200;
	}
}
