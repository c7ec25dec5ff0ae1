/*
 * Base of every body that stands on the lanes: the hero, the pet and the stage's items, obstacles,
 * monsters and equipment. It keeps the lane it is on, its radius and its velocity. Positions are
 * kept on a grid of 1/Common.discreteRatio so that a run replays the same, and a body put on a lane
 * sits exactly where BaseHero.isOnCurrentLane looks for it.
 */
using System;
using UnityEngine;
using phys;

namespace logic {
	public class Entity : Body {
		public string Name;
		public bool Shadow;

		protected Platform _platform;
		protected Vector3 _velocity;
		protected float _radius;
		protected Floor _floor;

		public void reset(Platform platform, BodyId id, float radius) {
			reset(id);
			_platform = platform;
			_radius = radius;
			_velocity = Vector3.zero;
			_floor = Floor.NOWHERE;
		}

		public Floor CurrentLane {
			get { return _floor; }
		}

		public UnitPos CurrentUnitPos {
			get { return unitPosAt(Transform.position.x); }
		}

		public float Radius {
			get { return _radius; }
		}

		// Puts the body on the lane: its centre one radius above the lane top.
		public void moveToLane(Floor floor) {
			_floor = floor;
			float posY = _platform.getLane(floor).Transform.position.y + _radius;
			setPosY(discrete(posY));
		}

		// Moves by one fixed step of the velocity. An axis the body does not move along keeps its
		// value untouched, so a body on a lane stays exactly on it.
		public void applyVelocity() {
			var pos = Transform.position;
			if (_velocity.x != 0f) {
				pos.x = discrete(pos.x + _velocity.x * Common.fixedDeltaTime);
			}
			if (_velocity.y != 0f) {
				pos.y = discrete(pos.y + _velocity.y * Common.fixedDeltaTime);
			}
			setPos(pos);
		}

		// True when the lane has no ground under the body: both ends of the body's middle, each
		// Common.emptyLaneSideBufferWidth from its centre, are over empty units. A body therefore
		// falls only once it is that far into a hole.
		public bool checkFallDown(Floor floor) {
			var lane = _platform.getLane(floor);
			float x = Transform.position.x;
			return lane.getDatum(unitPosAt(x - Common.emptyLaneSideBufferWidth)) == LaneType.empty
				&& lane.getDatum(unitPosAt(x + Common.emptyLaneSideBufferWidth)) == LaneType.empty;
		}

		public int getCurrentLaneDatum(Floor floor) {
			return _platform.getLane(floor).getDatum(CurrentUnitPos);
		}

		static UnitPos unitPosAt(float x) {
			return (long)Math.Floor(x / Common.laneUnitWidth);
		}

		// Truncates toward zero on the 1/discreteRatio grid, as isOnCurrentLane does.
		static float discrete(float v) {
			long disc = (long)(v * Common.discreteRatio);
			return (float)disc / Common.discreteRatio;
		}
	}
}
