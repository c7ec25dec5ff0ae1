/*
 * The wall face under one floor, from the floor's height down to the floor below. One wall cell
 * covers two lane units. A cell stands where its lane has ground, where the wall above stands, and
 * the top wall copies the one under it as its topper; random holes open windows in it. Its type is
 * five bits, written as in the level data's wall units: above, left, itself, right, below.
 */
using System;
using phys;

namespace logic {
	public class Wall : Body {
		public const int TYPE_11111 = 31;

		Random _random;
		bool[] _solid = new bool[0];
		bool[] _exists = new bool[0];
		int[] _types = new int[0];

		public Wall(Random random, float initialHeight, float interval, Floor floor) {
			reset((BodyId)(ID.wall + (uint)(int)floor));
			_random = random;
			setPosY(initialHeight + interval * ((int)floor - 1));
		}

		public int getDatum(int i) {
			return _types[i];
		}

		public int getLength() {
			return _types.Length;
		}

		public void makeWallFromLane(Lane lane) {
			int length = (lane.Length + 1) / 2;
			setSolid(new bool[length]);
			for (int i = 0; i < length; i++) {
				_solid[i] = lane.getDatum(2 * i) != LaneType.empty || lane.getDatum(2 * i + 1) != LaneType.empty;
			}
			Array.Copy(_solid, _exists, length);
		}

		public void addGradual(Wall above) {
			for (int i = 0; i < _solid.Length && i < above._solid.Length; i++) {
				_solid[i] |= above._solid[i];
				_exists[i] = _solid[i];
			}
		}

		// From each cell of the module's span, a hole of holeSizeMin..holeSizeMax cells opens with
		// the given frequency; at least one cell of wall stays between two holes.
		public void addRandomHoles(uint begin, uint length, float frequency, int holeSizeMin, int holeSizeMax) {
			int end = Math.Min((int)((begin + length) / 2), _exists.Length);
			for (int i = (int)(begin / 2); i < end; i++) {
				if (!_exists[i] || _random.NextDouble() >= frequency) continue;
				int size = _random.Next(holeSizeMin, holeSizeMax + 1);
				for (int h = i; h < i + size && h < end; h++) {
					_exists[h] = false;
				}
				i += size;
			}
		}

		public void makeWallTopper(Wall below) {
			setSolid((bool[])below._solid.Clone());
			Array.Copy(_solid, _exists, _solid.Length);
		}

		// With no wall above the cell is open there; with no wall below it stands on the ground.
		public void decideTypes(Wall next, Wall prev) {
			_types = new int[_exists.Length];
			for (int i = 0; i < _exists.Length; i++) {
				if (!_exists[i]) continue;
				int type = 1 << 2;
				if (next != null && i < next._exists.Length && next._exists[i]) type |= 1 << 4;
				if (i == 0 || _exists[i - 1]) type |= 1 << 3;
				if (i == _exists.Length - 1 || _exists[i + 1]) type |= 1 << 1;
				if (prev == null || (i < prev._exists.Length && prev._exists[i])) type |= 1;
				_types[i] = type;
			}
		}

		void setSolid(bool[] solid) {
			_solid = solid;
			_exists = new bool[solid.Length];
		}
	}
}
