/*
 * Knock-back along +x: from the x where act was called, the body covers unitLength units over
 * timeSec with an easing-out curve, drifting on at the speed it had. update owns x while the move
 * runs and reports false once it has ended.
 */
using UnityEngine;

namespace logic.move {
public class PushAwayMove {

	bool	_isActive;
	uint	_startSeq;
	uint	_durationSeq;
	float	_startPosX;
	float	_distance;
	float	_speed;

	public PushAwayMove() {
	}

	public void reset() {
		_isActive = false;
	}

	public void act(uint seq, float posX, float timeSec, int unitLength, float speed) {
		_isActive = true;
		_startSeq = seq;
		_durationSeq = (uint)Mathf.Max(1f, timeSec / Common.fixedDeltaTime);
		_startPosX = posX;
		_distance = unitLength * Common.laneUnitWidth;
		_speed = speed;
	}

	public bool update(uint seq, ref float posX) {
		if(!_isActive) {
			return false;
		}
		uint elapsed = (seq > _startSeq) ? seq - _startSeq : 0;
		if(elapsed > _durationSeq) {
			_isActive = false;
			return false;
		}
		float t = (float)elapsed / _durationSeq;
		posX = _startPosX + _distance * (1f - (1f - t) * (1f - t)) + _speed * elapsed * Common.fixedDeltaTime;
		return true;
	}
}

}
