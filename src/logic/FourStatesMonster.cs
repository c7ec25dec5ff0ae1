/*
 * Drives a walking monster through run, pushaway, pushdie and die; setup only configures SktSword.
 * It starts in run. Each tick applies falling first, and a falling step taken while in run ends
 * the tick. An active knock-back also ends the tick. After that the monster either dies or returns
 * to walking. Hits start a knock-back, and the killing hit drops items right away, makes the
 * monster invincible and plays a longer knock-back. Final death reports the kill to the stage's
 * Game. State changes are reported to an optional int listener.
 */
using UnityEngine;

using misc;
using logic.move;

namespace logic {
public class FourStatesMonster : FallingDownMonster {	

	//---------------------------------------------------------------------------------------------------
	// const (constant value)
	//---------------------------------------------------------------------------------------------------
	public enum State {
		run,
		pushaway,
		pushdie,
		die,
		not_defined
	}

	public delegate void FuncState(int state);
	
	//---------------------------------------------------------------------------------------------------
	// field
	//---------------------------------------------------------------------------------------------------
	protected PushAwayMove	_pushAwayMove		   = new PushAwayMove();		// 튕겨나가기 움직임

	/// <summary>
	/// Unlike the box, reset puts this monster straight into run, so no undefined first tick is
	/// needed.
	/// </summary>
	State					_state 				   = State.not_defined;

	Vector3					_runVelocity;			// 걷기 속도

	int						_pushAwayUnitLength;	// 칼 밀림
	float					_pushAwayTimeSec;
	
	int						_pushDieUnitLength;		// 회전목마 밀림
	float					_pushDieTimeSec;

	FuncState				_funcState			   = null;
	
	//---------------------------------------------------------------------------------------------------
	// constructor & destructor
	//---------------------------------------------------------------------------------------------------
	public FourStatesMonster() {
	}
	
	//---------------------------------------------------------------------------------------------------
	// public method
	//---------------------------------------------------------------------------------------------------
	
	//---------------------------------------------------------------------------------------------------
	// override
	public override void reset(Platform platform, phys.BodyId id, Floor floor, string name, UnitPos pos, string itemsHit, string itemsDead) {
		base.reset(platform, id, floor, name, pos, itemsHit, itemsDead);

		setup();
		_pushAwayMove.reset();
		// Cleared on every reset, so a listener must be set again after each reuse.
		_funcState = null;

		_state = State.run;

		resetDropItems(itemsHit, itemsDead);
	}
	
	//---------------------------------------------------------------------------------------------------
	public override void update(uint seq) {
		bool notMove = false;
		// As with the boxes, falling still runs when updateCommon fails. Only the rest of the tick
		// is skipped.
		if(!updateCommon(seq)) {
			notMove = true;
		}

		checkLane();

		float posX, posY;
		posX = Transform.position.x;
		posY = Transform.position.y;
		if(_fallingDownMove.update(seq, ref posY)) {		
			setPosY(posY);
			// While in run, a tick that moved the monster vertically ends here, so it neither
			// walks nor touches the hero while falling. In knock-back states the tick continues.
			if(_state==State.run) {
				return;
			}
		}

		if(notMove) {
			return;
		}

		// An active knock-back owns x and ends the tick.
		if(_pushAwayMove.update(seq, ref posX)) {
			setPosX(posX);
			return;
		}

		// The monster dies only after HP is gone and the falling move does not report IsLeftOut.
		if(_hp<=0 && !_fallingDownMove.IsLeftOut) {			// die finally
			changeState(State.die);
			die();
		} else {	
			run();
		}

		if(!_canHitHero) {
			return;
		}

		Hero hero = _platform.Hero;

		if(UnityEngine.Vector2.Distance(Transform.position, hero.Transform.position) < Common.heroTouchRadius) {		// hit hero
			if(!hero.isVulnerable()) {
				return;
			}
			
			if(hero.CurrentLane != CurrentLane) {
				return;
			}
			
			hero.hitByMonster(Name);
		}
	}
	
    //---------------------------------------------------------------------------------------------------
	protected override bool checkGotHit() {
		// Only pushaway refuses hits. pushdie does not, because _isInvincible is set on the
		// killing hit.
		if(_state == State.pushaway) {
			return false;
		}
		return true;
	}

    //---------------------------------------------------------------------------------------------------
	protected override void justGotHit() {
		base.justGotHit();
		
		_pushAwayMove.act(_platform.CurrentState.Sequence, Transform.position.x, _pushAwayTimeSec, _pushAwayUnitLength, _velocity.x);

		changeState(State.pushaway);
	}

    //---------------------------------------------------------------------------------------------------
	protected override void deadAfterGotHit() {
		// Items drop at the moment of the killing hit, before the final knock-back starts.
		dropDeadItems();

		// This uses the pushDie length and time with a zero starting speed.
		_pushAwayMove.act(_platform.CurrentState.Sequence, Transform.position.x, _pushDieTimeSec, _pushDieUnitLength, 0);
		showDeadEffect();
		
		changeState(State.pushdie);

		_isInvincible = true;
	}

	//---------------------------------------------------------------------------------------------------
	public void setFuncState(FuncState func) {
		_funcState = func;
	}
	
	
	
	//---------------------------------------------------------------------------------------------------
	// private method
	//---------------------------------------------------------------------------------------------------
	
	//---------------------------------------------------------------------------------------------------
	private void setup() {
		Shadow = true;

        switch(Name) {
		case "SktSword":
			setupHP(3);
			// The negative x velocity makes it walk toward -x, the opposite direction of the box
			// runners.
			_runVelocity = new Vector3(-Common.heroRunningSpeed * 0.2f, 0, 0);
			_pushAwayUnitLength = 4;
			_pushAwayTimeSec = 0.2f;
			_pushDieUnitLength = 6;
			_pushDieTimeSec = 0.3f;
			break;
		}
	}

	//---------------------------------------------------------------------------------------------------
	private void setupSpeed() {
		// Only run sets a velocity. In pushdie the last velocity is kept.
		switch(_state) {
		case State.run:
			_velocity = _runVelocity;
			break;
		}
	}
	
	//---------------------------------------------------------------------------------------------------
	private void changeState(State state) {
		if(_state==state) {
			return;
		}
		
		_state = state;

		if(_funcState != null) {
			// The state is passed unchanged. With this enum, run is 0 and die is 3.
			_funcState((int)state);
		}
	}

	//---------------------------------------------------------------------------------------------------
	private void die() {
		_isDead = true;
		gotHitCommon();

		// The kill is reported only when the platform is a Stage. On any other Platform this step
		// is skipped.
		Stage stage = _platform as Stage;
		if(stage != null) {
			stage.Game.killMonster(Name);
		}
	}
	
	//---------------------------------------------------------------------------------------------------
	private void run() {
		Hero hero = _platform.Hero;
		
		// A finished knock-back returns to walking. Every other state stays as it is.
		if(_state == State.pushaway) {
			changeState(State.run);
		}

		setupSpeed();
		applyVelocityForMonster();
	}
}

}
