/*
 * Vertical motion of a ground monster: it starts to fall when the lane under it has a hole, or
 * when pushUp launches it, and lands on the first lane top it crosses going down that has ground
 * at its unit position. With bounce on, a landing fast enough rebounds and calls the bounce
 * function. A monster that drops below the bottom margin is left out and erased.
 */
using UnityEngine;

namespace logic.move {
public class FallingDownMove {

	const float	bottomPosY	   = -4.8f;
	const float	minBounceSpeed = 2f;
	const float	bounceCoef	   = 0.5f;

	Platform			_platform;
	FallingDownMonster	_monster;
	float				_velocityY;
	bool				_isFallingDown;
	bool				_isLeftOut;
	bool				_needBounce;
	VoidFunc			_funcBounce;

	public bool IsFallingDown {
		get { return _isFallingDown; }
	}

	public bool IsLeftOut {
		get { return _isLeftOut; }
	}

	public void reset(Platform platform, FallingDownMonster monster) {
		_platform = platform;
		_monster = monster;
		_velocityY = 0f;
		_isFallingDown = false;
		_isLeftOut = false;
		_needBounce = false;
		_funcBounce = null;
	}

	public void pushUp(int power) {
		if(_isFallingDown || _isLeftOut) {
			return;
		}
		float coef = (power == 2) ? Common.monsterHighJumperCoef : 1f;
		_velocityY = Common.initialVelForOneLaneJump.y * coef;
		_isFallingDown = true;
	}

	public void setBounce(bool needBounce, VoidFunc funcBounce) {
		_needBounce = needBounce;
		_funcBounce = funcBounce;
	}

	public bool update(uint seq, ref float posY) {
		if(_isLeftOut) {
			return false;
		}
		if(!_isFallingDown) {
			if(hasGround(_monster.CurrentLane)) {
				return false;
			}
			_isFallingDown = true;
			_velocityY = 0f;
		}

		float prevPosY = posY;
		_velocityY += Common.gravity.y * Common.fixedDeltaTime;
		posY += _velocityY * Common.fixedDeltaTime;

		if(_velocityY <= 0f) {
			for(Floor floor = _platform.LanesCount; (int)floor >= 1; floor--) {
				float top = _platform.getLane(floor).Transform.position.y + _monster.Radius;
				if(prevPosY < top || posY > top || !hasGround(floor)) {
					continue;
				}
				_monster.landOn(floor);
				posY = _monster.Transform.position.y;
				if(_needBounce && -_velocityY > minBounceSpeed) {
					_velocityY = -_velocityY * bounceCoef;
					if(_funcBounce != null) {
						_funcBounce();
					}
				} else {
					_velocityY = 0f;
					_isFallingDown = false;
				}
				return true;
			}
		}

		if(posY < bottomPosY) {
			_isLeftOut = true;
			_monster.erase();
		}
		return true;
	}

	bool hasGround(Floor floor) {
		return !_monster.checkFallDown(floor);
	}
}

}
