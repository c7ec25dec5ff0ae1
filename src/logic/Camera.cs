/*
 * Follows the hero with a damped camera body and turns simulation state into camera-relative
 * render state. The constructor and setup place the camera. update runs each fixed step: it picks
 * targets from the hero's position and lane, then eases toward them with SmoothDamp. updateState
 * rebuilds StateForRender from two states and an interpolation remainder. On a Stage the camera
 * tracks the hero; elsewhere it holds a fixed village position.
 */
using UnityEngine;
using misc;
using phys;
using State = phys.State;
using Transform = phys.Transform;

namespace logic {
	public class Camera : Body {
		/// <summary>
		/// Vertical positions in world units. Middle lanes clamp between min and max, the first
		/// lane uses camera1stPosY, and the last lane uses camera5thPosY.
		/// </summary>
		private static float cameraMinPosY = 1.04f;
		private static float cameraMaxPosY = 1.08f;
		private static float camera5thPosY = 3.5f;
		private static float camera1stPosY = -0.4f;
		private static float villageCameraPosY = 0.2f;

		Platform _platform;
		Hero _hero;

		Rect _rect = new Rect();
		float _maxX;

		float _targetX;
		float _targetY;

		float _speedX;
		float _speedY;
		float _secShakeTime;
		float _shakeDy;
		float _shakeAmount = 0.3f;

		State _stateForRender = new State();

		public Camera(Platform platform) {
			reset(ID.camera);
			_platform = platform;
			_hero = _platform.Hero;

			setPosX(Common.cameraInitialPosX);
			setPosY(cameraMinPosY);
			_targetX = Transform.position.x - Common.cameraDampXCompensation;
			_targetY = Transform.position.y;
		}

		public override void release() { }

		public void setup(uint laneLength, Floor initialFloor) {
			// Furthest X the camera may reach, which leaves one camera width of lane in view at
			// the end. For example, laneLength 100 gives (100 - 16) * 0.8 = 67.2.
			_maxX = (laneLength - Common.cameraWidthUnitSize) * Common.worldUnitWidth;
			if(initialFloor == 1) {
				setPosY(camera1stPosY);
			} else if(initialFloor == 5) {
				setPosY(camera5thPosY);
			} else {
				setPosY(cameraMinPosY);
			}
			// Keeps the damping target on the snapped height, so update does not pull the camera
			// back toward a stale target.
			_targetY = Transform.position.y;
		}

		public void updateState(float remainder, State currentState, State prevState) {
			_stateForRender.updateFromStates(remainder, currentState, prevState);
			Transform transform = _stateForRender.getTransformById(GID.basic, ID.camera);
			_rect.position = transform.position;
			// Offsets every transform by the negated camera position so rendering is
			// camera-relative; the camera's own entry is then recorded again with its world
			// position.
			_stateForRender.addTransformToAll(new Transform(-_rect.position, Quaternion.identity, Vector3.one));
			_stateForRender.addTransform(GID.basic, ID.camera, new Transform(_rect.position, Quaternion.identity, Vector3.one));
		}

		public override void update(uint seq) {
			float curX = Transform.position.x, curY = Transform.position.y;
			float newX = Mathf.Min(_hero.Transform.position.x - Common.cameraXDiffFromHero, _maxX);
			float newY = _targetY;

			if(_platform is Stage) {
				if((int)_hero.CurrentLane == 1) {
					newY = camera1stPosY;
				} else if((int)_hero.CurrentLane == Common.lanesCount) {
					newY = camera5thPosY;
				} else {
					newY = Mathf.Clamp(newY, cameraMinPosY, cameraMaxPosY);
				}
				// With the default resetBPM values this is 1 + 1.68*3 + 0.4 + 0.16 - 1.04 = 5.56.
				// The camera therefore rises once the hero is more than 5.56 above it, capped at
				// camera5thPosY.
				float heroHeightFromTargetFloorPosition = Common.lanesInitialHeight
					+ Common.lanesYDistance*3 + Common.heroRadius + Common.extraHeightForJumpUp
					- cameraMinPosY/*top position*/;
				newY = Mathf.Max(newY, _hero.Transform.position.y
					- heroHeightFromTargetFloorPosition);
				newY = Mathf.Min(newY, camera5thPosY);

				// The X target, and the Y target while the hero runs, changes only past these
				// thresholds; damping still runs every step toward the last target.
				if(newX > Common.cameraInitialPosX - Common.cameraDampXCompensation
						|| newX > curX - Common.cameraDampXCompensation) {
					_targetX = newX;
					if(_hero.isRunningState()) {
						_targetY = newY;
					}
				}
			} else {
				_targetX = newX = Common.cameraInitialPosX;
				_targetY = newY = villageCameraPosY;
			}
			updateShake();
			// Damping works on the position minus cameraDampXCompensation, and the compensation is
			// then added back; resetPosToTarget stores X in the same offset form.
			setPosX(Mathf.SmoothDamp(curX - Common.cameraDampXCompensation, _targetX
				, ref _speedX, Common.cameraDampXTime, Mathf.Infinity, Common.fixedDeltaTime)
				+ Common.cameraDampXCompensation);
			// The shake offset is added after damping, so it becomes part of the stored Y that the
			// next SmoothDamp starts from.
			setPosY(Mathf.SmoothDamp(curY, _targetY, ref _speedY, Common.cameraDampYTime
				, Mathf.Infinity, Common.fixedDeltaTime) + _shakeDy);
		}

		/// <summary>
		/// Snaps straight to the target and zeroes both damping velocities, so no leftover motion
		/// carries into the next update.
		/// </summary>
		public void resetPosToTarget() {
			if(_platform is Stage) {
				float newX = _hero.Transform.position.x;
				if(newX > _maxX) {
					newX = _maxX;
				}
				setPosX(newX + Common.cameraDampXCompensation);
			} else if(_platform is Village) {
				_targetX = Common.cameraInitialPosX;
				setPosX(_targetX + Common.cameraDampXCompensation);

				_targetY = villageCameraPosY;
				setPosY(_targetY);
			}
			_speedX = 0;
			_speedY = 0;
		}

		public void shake(float sec = 0.2f, float amount = 0.2f) {
			_secShakeTime = sec;
			_shakeAmount = amount;
		}
		private void updateShake() {
			if(_secShakeTime > 0) {
				// The random draw divided by 100 is weighted by the remaining time (capped at 1)
				// and by the amount. At 1/64 s steps, a 0.2 s shake lasts 13 updates.
				_shakeDy = G.random.Next(-100, 100)/100f;
				_shakeDy *= Mathf.Min(_secShakeTime, 1f);
				_shakeDy *= _shakeAmount;
				_secShakeTime -= Common.fixedDeltaTime;
			} else {
				_secShakeTime = 0;
				_shakeDy = 0;
			}
		}

		public Rect Rect {
			get { return _rect; }
			set { _rect = value; }
		}

		public State StateForRender {
			get { return _stateForRender; }
		}
	}
}
