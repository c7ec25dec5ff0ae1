namespace logic {
	// What a lane holds at one unit position. The ints are those of the level data's "laneType";
	// 1 is plain ground, which the code never names.
	public struct LaneType {
		public static readonly LaneType empty = 0;
		public static readonly LaneType jumper = 2;
		public static readonly LaneType speed = 3;
		public static readonly LaneType speed_end = 4;
		public static readonly LaneType slow = 5;
		public static readonly LaneType slow_end = 6;
		public static readonly LaneType end = 7;

		int type;
		public static implicit operator LaneType(int i) {
			return new LaneType {type = i};
		}
		public static implicit operator int(LaneType laneType) {
			return laneType.type;
		}
	}
}
