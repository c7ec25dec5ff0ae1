/*
 * Moves flying enemies along a bobbing path: each tick the velocity is a constant drift plus a
 * sine and cosine term driven by a private tick counter. A hit starts a knock-back that replaces
 * the flight and the contact check until it ends. Unlike the falling monsters, a failed
 * updateCommon stops everything for that tick.
 */
using System;
using UnityEngine;
using misc;
using logic.move;

namespace logic {
public class FlyingMonster : Monster {
	
	
	// move 1 : flying
	Vector3					_translationalVelocity	   = Vector3.zero;		
	int						_rotationalSpeed;
	float					_rotationalRadiusX;
	float					_rotationalRadiusY;

	/// <summary>
	/// The phase is kept in _ownSeq, which advances once per fly call, not from the global seq.
	/// </summary>
	float					_time;
	uint					_ownSeq;


	// move 2 : push away
	PushAwayMove			_pushAwayMove		   = new PushAwayMove();
	float					_pushAwayTimeSec;
	int						_pushAwayUnitLength;
	
	//---------------------------------------------------------------------------------------------------
	// constructor & destructor
	//---------------------------------------------------------------------------------------------------
	public FlyingMonster() {
	}

	//---------------------------------------------------------------------------------------------------
	// public method
	//---------------------------------------------------------------------------------------------------
	public override void reset(Platform platform, phys.BodyId id, Floor floor,
		string name, UnitPos pos, string itemsHit, string itemsDead) {

		base.reset(platform, id, floor, name, pos, itemsHit, itemsDead);

		// Flyers are drawn in the front monster layer.
		setPosZ(ZOrder.front_monster);
		
		setup();
		// The motion starts at a phase of pi/2 converted to a tick count with
		// Common.fixedDeltaTime, and truncated to a whole tick.
		_time = (float)System.Math.PI * 0.5f;
		_ownSeq = (uint)(_time / Common.fixedDeltaTime);

		_pushAwayMove.reset();
		resetDropItems(itemsHit, itemsDead);
	}
	

	//---------------------------------------------------------------------------------------------------
	public override void update(uint seq) {
		if(!updateCommon(seq)) {
			return;
		}
	
		float posX;
		posX = Transform.position.x;
		// While the knock-back is active it sets x, and the tick ends before flying or contact.
		if(_pushAwayMove.update(seq, ref posX)) {
			setPosX(posX);
			return;
		}
		
		fly(seq);
		
		if(!_canHitHero) {
			return;
		}

		Hero hero = _platform.Hero;

		// The contact radius is 1.6 times the usual one, and unlike the ground boxes there is no
		// lane check.
		if(UnityEngine.Vector2.Distance(Transform.position, hero.Transform.position) < Common.heroTouchRadius * 1.6f) {	
			if(!hero.isVulnerable()) {
				return;
			}
			
			hero.hitByMonster(Name);
		}
	}

    //---------------------------------------------------------------------------------------------------
	protected override void justGotHit() {
		base.justGotHit();
		// The knock-back starts at the current x, with the current horizontal velocity passed as
		// its speed.
		_pushAwayMove.act(_platform.CurrentState.Sequence, Transform.position.x, _pushAwayTimeSec, _pushAwayUnitLength, _velocity.x);
	}


	//---------------------------------------------------------------------------------------------------
	// private method
	//---------------------------------------------------------------------------------------------------
	
	//---------------------------------------------------------------------------------------------------
	private void setup() {
		Shadow = true;

        switch(Name) {

		
		// Bee sets no HP and does not enable _canHitHero here, so both keep whatever the base
		// reset gave them.
		case "Bee":
			Shadow = false;
			_rotationalSpeed = 3;
			// A zero X radius removes the cosine term, so the flyer only bobs vertically while
			// drifting at the translational speed.
			_rotationalRadiusX = 0f;
			_rotationalRadiusY = 2.5f;
			_translationalVelocity = new Vector3(Common.heroRunningSpeed * 0.27f, 0, 0);
			
			_pushAwayUnitLength = 6;
			_pushAwayTimeSec = 0.3f;
			break;
		case "FireFly":
			setupHP(2);
			_canHitHero = true;
			Shadow = false;
			_rotationalSpeed = 3;
			_rotationalRadiusX = 0f;
			_rotationalRadiusY = 2.5f;
			_translationalVelocity = new Vector3(Common.heroRunningSpeed * 0.27f, 0, 0);
			
			_pushAwayUnitLength = 9;
			_pushAwayTimeSec = 0.3f;
			break;
		}
    }

	//---------------------------------------------------------------------------------------------------
	private void fly(uint seq) {
		_time += Common.fixedDeltaTime;
		++_ownSeq;
		
		_velocity = _translationalVelocity;
		// The angle is the tick count times the rotational speed, truncated to int. The same speed
		// also scales the amplitude of each term.
		int angle = (int)(_ownSeq * _rotationalSpeed);
		_velocity.x += misc.Math.Cos(angle) * _rotationalSpeed * _rotationalRadiusX;	// rotation motion
		_velocity.y += misc.Math.Sin(angle) * _rotationalSpeed * _rotationalRadiusY;	// rotation motion
		
		applyVelocity();	
	}	

}

}
