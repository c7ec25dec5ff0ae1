/*
 * Wraps an int floor number with implicit conversions both ways, so callers compare and pass it
 * like an int.
 */
using UnityEngine;

namespace logic {
    public struct Floor {
		public const int NOWHERE = 0;
		public const int ONE = 1;
		
	    int floor;
	    // 배열 인덱스로 치면 0~4 = 1~5층
	    public static implicit operator Floor(int i) {
			return new Floor {floor = i};
		}
		public static implicit operator int(Floor floor) {
			return floor.floor;
		}
    }
}
