/*
 * One floor of the stage: a body at the floor's height, with what it holds at every lane unit. The
 * level data fills it in order: clearHoles sizes it as plain ground, setupLaneTypes lays the
 * modules' lane types, addHoles cuts holes (an "anti" hole puts the ground back), and arrangeData
 * marks the ends of the ground before each gap.
 */
using logic.level;
using phys;

namespace logic {
	public class Lane : Body {
		const int ground = 1;

		Floor _floor;
		int[] _types = new int[0];
		int[] _data = new int[0];

		public Lane(float initialHeight, float interval, Floor floor) {
			reset((BodyId)(ID.lane + (uint)(int)floor));
			_floor = floor;
			setPosY(initialHeight + interval * ((int)floor - 1));
		}

		// Units outside the stage hold nothing.
		public int getDatum(UnitPos pos) {
			long p = pos;
			if (p < 0 || p >= _data.Length) return LaneType.empty;
			return _data[p];
		}

		internal int Length {
			get { return _data.Length; }
		}

		public void clearHoles(uint length) {
			_types = new int[length];
			_data = new int[length];
			for (int i = 0; i < length; i++) {
				_types[i] = ground;
				_data[i] = ground;
			}
		}

		// Each row gives every floor's type from its pos until the next row's pos or the module end.
		public void setupLaneTypes(uint begin, uint length, ModuleConfig.LanePosType[] lanePosTypes) {
			for (int r = 0; r < lanePosTypes.Length; r++) {
				var row = lanePosTypes[r];
				if ((int)_floor >= row.laneTypes.Length) continue;
				uint to = (r + 1 < lanePosTypes.Length) ? lanePosTypes[r + 1].pos : length;
				for (uint p = row.pos; p < to && p < length; p++) {
					set(begin + p, row.laneTypes[(int)_floor]);
				}
			}
		}

		public void addHoles(Hole hole, uint pos, uint moduleEnd) {
			uint from = pos + hole.pos;
			for (uint p = from; p < from + hole.length && p < moduleEnd && p < _data.Length; p++) {
				if (hole.name == "anti") {
					_data[p] = (_types[p] != LaneType.empty) ? _types[p] : ground;
				} else {
					_data[p] = LaneType.empty;
				}
			}
		}

		// The last viewLength units of plain ground before a gap become end units.
		public void arrangeData(uint viewLength) {
			for (int p = 1; p < _data.Length; p++) {
				if (_data[p] != LaneType.empty || _data[p - 1] == LaneType.empty) continue;
				for (int e = p - 1; e >= 0 && e >= p - viewLength && _data[e] == ground; e--) {
					_data[e] = LaneType.end;
				}
			}
		}

		void set(uint p, int type) {
			if (p >= _data.Length) return;
			_types[p] = type;
			_data[p] = type;
		}
	}
}
