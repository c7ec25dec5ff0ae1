namespace logic {
	// A position along the lanes counted in lane units (Common.laneUnitWidth).
	public struct UnitPos {
		long pos;

		public static implicit operator UnitPos(long l) {
			return new UnitPos {pos = l};
		}
		public static implicit operator long(UnitPos unitPos) {
			return unitPos.pos;
		}
	}
}
