/*
 * Drives box enemies through a small state machine that runs once per fixed tick. reset loads
 * per-name tuning, clears the knock-back and the listener, and leaves the state undefined; update
 * applies falling first, then lets an active knock-back take over the tick, and otherwise either
 * opens the box for good or calls run, which picks the next state and sets the velocity. Hits
 * arrive through the checkGotHit, justGotHit and deadAfterGotHit overrides, which start a
 * knock-back and switch state. Every real state change goes through changeState, which also tells
 * the optional FuncState listener.
 */
using UnityEngine;
using misc;
using logic.move;

namespace logic {
public class BoxMonster : FallingDownMonster {
	
	//---------------------------------------------------------------------------------------------------
	// const (constant value)
	//---------------------------------------------------------------------------------------------------
	public enum State {
		/// <summary>
		/// The listener receives these values as plain ints, so their order matters: run is 0,
		/// runaway 4, wait 5, waiting_pushaway 6 and not_defined 7.
		/// </summary>
		run,
		pushaway,
		pushdie,
		die,
		runaway,			// wait->runaway
		wait,
		waiting_pushaway,	// wait->waiting_pushaway
		not_defined
	}

	/// <summary>
	/// Called with the new state cast to int. waiting_pushaway is always reported as wait.
	/// </summary>
	public delegate void FuncState(int state);


	//---------------------------------------------------------------------------------------------------
	// field
	//---------------------------------------------------------------------------------------------------
	protected PushAwayMove	_pushAwayMove		   = new PushAwayMove();		// 튕겨나가기 움직임

	/// <summary>
	/// Both are set per name in setup and copied into _velocity by setupSpeed. They are multiples
	/// of Common.heroRunningSpeed along +x, so a factor above 1 means the box runs faster than that
	/// speed.
	/// </summary>
	private Vector3			_runVelocity;
	private Vector3			_runAwayVelocity;

	/// <summary>
	/// Measured in unit positions ahead of the hero. A waiting box starts running once its unit
	/// position is at most the hero's plus this value.
	/// </summary>
	private int				_wakeUpDistanceUnitLength;
	/// <summary>
	/// A running box flees only on a tick where its unit gap ahead of the hero equals this value
	/// exactly.
	/// </summary>
	private int				_runAwayInvokeDistanceUnitLength;
	/// <summary>
	/// A fleeing box stops fleeing once it is at least this many units ahead of the hero.
	/// </summary>
	private int				_runAwayTargetDistanceUnitLength;
	/// <summary>
	/// Passed as the length and duration to PushAwayMove.act. The pushDie pair is used for the
	/// killing hit and the pushAway pair for the other hits.
	/// </summary>
	private int				_pushDieUnitLength;
	private float			_pushDieTimeSec;
	private int				_pushAwayUnitLength;
	private float			_pushAwayTimeSec;
	private FuncState		_funcState 			   = null;

	/// <summary>
	/// not_defined is turned into wait by the first run call after reset.
	/// </summary>
	private State			_state 				   = State.not_defined;
	/// <summary>
	/// Only read by run, for the run to runaway change.
	/// </summary>
	private bool			_isNeededToRunAway	   = false;
	/// <summary>
	/// When set, a finished runaway ends in wait instead of run.
	/// </summary>
	private bool			_isNeededToWaitAfterRunAway = false;
	/// <summary>
	/// Vertical offset added to the box position where the open-box effect is spawned.
	/// </summary>
	private float			_openBoxEffectPosY 		= 0;

	//---------------------------------------------------------------------------------------------------
	// constructor & destructor
	//---------------------------------------------------------------------------------------------------
	public BoxMonster() {
	}

	//---------------------------------------------------------------------------------------------------
	// public method
	//---------------------------------------------------------------------------------------------------

	//---------------------------------------------------------------------------------------------------
	// override
	public override void reset(Platform platform, phys.BodyId id, Floor floor, string name, UnitPos pos, string itemsHit, string itemsDead) {
		base.reset(platform, id, floor, name, pos, itemsHit, itemsDead);

		// setup clears the flee flags and both velocities, then switches on Name and only writes
		// the fields its case lists. Other fields that a case leaves out keep whatever this object
		// held before.
		setup();
		_pushAwayMove.reset();
		// Cleared so a reused box does not notify an earlier listener. setFuncState must be called
		// again after each reset.
		_funcState = null;

		_state = State.not_defined;

		resetDropItems(itemsHit, itemsDead);
	}
	

	//---------------------------------------------------------------------------------------------------
	public override void update(uint seq) {
		// Even when updateCommon fails, the lane check and falling below still run. Only the
		// horizontal logic and hero contact are skipped.
		bool notMove = false;
		if(!updateCommon(seq)) {
			notMove = true;
		}
			
		checkLane();
		
		float posX, posY;
		posX = Transform.position.x;
		posY = Transform.position.y;
		// The falling move changes posY only through the ref. setPosY is applied only when it
		// reports a change.
		if(_fallingDownMove.update(seq, ref posY)) {
			setPosY(posY);
		}
		
		if(notMove) {
			return;
		}

		// While a knock-back is active it owns x, and the tick ends here. No state change and no
		// contact damage happen during it.
		if(_pushAwayMove.update(seq, ref posX)) {
			setPosX(posX);
			return;
		}

		// The box opens only once HP is gone and the falling move does not report IsLeftOut.
		// Otherwise it keeps running its state machine.
		if(_hp<=0 && !_fallingDownMove.IsLeftOut) {			// die finally
			changeState(State.die);
			dieAndDropItems();
		} else {	
			run();
		}

		// Everything after this point is contact damage, which boxes with _canHitHero off never
		// deal.
		if(!_canHitHero) {
			return;
		}

		Hero hero = _platform.Hero;

		// Contact is a 2D distance test against Common.heroTouchRadius. It only counts when the
		// hero is vulnerable and in the same lane.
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
		// Hits are refused during either knock-back state, so a box cannot be struck again until
		// run has moved it back to run or wait.
		if(_state == State.pushaway ||_state == State.waiting_pushaway ) {
			return false;
		}
		return true;
	}

    //---------------------------------------------------------------------------------------------------
	protected override void justGotHit() {
		base.justGotHit();
		
		// The knock-back starts at the current x. The current walking speed _velocity.x is passed
		// as the last argument.
		_pushAwayMove.act(_platform.CurrentState.Sequence, Transform.position.x, _pushAwayTimeSec, _pushAwayUnitLength, _velocity.x);

		// A waiting box goes to waiting_pushaway, so that run returns it to wait afterwards
		// instead of setting it running.
		if(_state==State.wait) {
			changeState(State.waiting_pushaway);
		} else {
			changeState(State.pushaway);
		}
	}

    //---------------------------------------------------------------------------------------------------
	protected override void deadAfterGotHit() {
		// The killing knock-back uses the pushDie length and time, and passes 0 instead of the
		// current speed.
		_pushAwayMove.act(_platform.CurrentState.Sequence, Transform.position.x, _pushDieTimeSec, _pushDieUnitLength, 0);
		showDeadEffect();

		// A box hit while waiting still goes through waiting_pushaway, so the listener keeps
		// seeing wait. In every other state the killing hit switches to pushdie.
		if(_state==State.wait) {
			changeState(State.waiting_pushaway);
		} else {
			changeState(State.pushdie);
		}

		// From here on, further hits are ignored while the final knock-back plays.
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
		_openBoxEffectPosY = 0.34f;
		_isNeededToRunAway = false;
		_isNeededToWaitAfterRunAway = false;
		_runVelocity = Vector3.zero;
		_runAwayVelocity = Vector3.zero;

        switch(Name) {
		case "CoinBox":
			setupHP(2);
			_isNeededToRunAway = false;
			_isNeededToWaitAfterRunAway = false;
			// CoinBox never flees, so its zero runaway velocity is never applied. Example: a box
			// at unit 50 wakes when the hero reaches unit 40.
			_wakeUpDistanceUnitLength = 10;
			_runVelocity = new Vector3(Common.heroRunningSpeed * 0.2f, 0, 0);
			_runAwayVelocity = Vector3.zero;
			_runAwayInvokeDistanceUnitLength = 2;
			_runAwayTargetDistanceUnitLength = 10;
			_pushAwayUnitLength = 8;
			_pushAwayTimeSec = 0.5f;
			_pushDieUnitLength = 14;
			_pushDieTimeSec = 0.75f;
			break;
		case "SilverBox":
			setupHP(1);
			_isNeededToRunAway = true;
			_isNeededToWaitAfterRunAway = true;
			_wakeUpDistanceUnitLength = 6;
			_runVelocity = new Vector3(Common.heroRunningSpeed * 0.3f, 0, 0);
			_runAwayVelocity = new Vector3(Common.heroRunningSpeed * 0.9f, 0, 0);
			_runAwayInvokeDistanceUnitLength = 2;
			_runAwayTargetDistanceUnitLength = 4;
			_pushAwayUnitLength = 5;
			_pushAwayTimeSec = 0.3f;
			_pushDieUnitLength = 3;
			_pushDieTimeSec = 0.17f;
			break;
		case "YellowBox":
			setupHP(2);
			_isNeededToRunAway = true;
			_isNeededToWaitAfterRunAway = false;
			_wakeUpDistanceUnitLength = 4;
			_runVelocity = new Vector3(Common.heroRunningSpeed * 0.45f, 0, 0);
			_runAwayVelocity = new Vector3(Common.heroRunningSpeed * 1.2f, 0, 0);
			_runAwayInvokeDistanceUnitLength = 2;
			_runAwayTargetDistanceUnitLength = 4;
			_pushAwayUnitLength = 7;
			_pushAwayTimeSec = 0.32f;
			_pushDieUnitLength = 2;
			_pushDieTimeSec = 0.15f;
			break;
		case "RedBox":
			setupHP(6);
			_isNeededToRunAway = true;
			_isNeededToWaitAfterRunAway = true;
			_wakeUpDistanceUnitLength = 5;
			_runVelocity = new Vector3(Common.heroRunningSpeed * 0.45f, 0, 0);
			_runAwayVelocity = new Vector3(Common.heroRunningSpeed * 1.8f, 0, 0);
			_runAwayInvokeDistanceUnitLength = 2;
			_runAwayTargetDistanceUnitLength = 12;
			_pushAwayUnitLength = 8;
			_pushAwayTimeSec = 0.5f;
			_pushDieUnitLength = 5;
			_pushDieTimeSec = 0.25f;
			break;
		case "WoodBox":
			setupHP(6);
			_isNeededToRunAway = true;
			_isNeededToWaitAfterRunAway = false;
			_wakeUpDistanceUnitLength = 10;
			_runVelocity = new Vector3(Common.heroRunningSpeed * 0.5f, 0, 0);
			_runAwayVelocity = new Vector3(Common.heroRunningSpeed * 2.5f, 0, 0);
			_runAwayInvokeDistanceUnitLength = 4;
			_runAwayTargetDistanceUnitLength = 10;
			_pushAwayUnitLength = 5;
			_pushAwayTimeSec = 0.5f;
			_pushDieUnitLength = 14;
			_pushDieTimeSec = 0.75f;
			break;

		// 숨은박스- 트레져
		// hp, 숨은 후 멈추기, 박스 빨리멈추기, 박스 빨리 출발, 
		// 숨기 거리, 숨어서 나올 거리,
		// 칼 밀림, 칼 밀림 시간, 칼 밀림 거리, 칼 밀림 속도,
		// 회전목마 밀림, 회전목마 밀림 시간, 회전목마 밀림 거리, 회전목마 밀림 속도
		
		case "TreasureBox":
			setupHP(3);
			_isNeededToRunAway = true;
			_isNeededToWaitAfterRunAway = true;
			_wakeUpDistanceUnitLength = 6;
			_runVelocity = new Vector3(Common.heroRunningSpeed * 0.65f, 0, 0);
			_runAwayVelocity = new Vector3(Common.heroRunningSpeed * 0.8f, 0, 0);
			_runAwayInvokeDistanceUnitLength = 3;
			_runAwayTargetDistanceUnitLength = 7;
			_pushAwayUnitLength = 6;
			_pushAwayTimeSec = 0.3f;
			_pushDieUnitLength = 3;
			_pushDieTimeSec = 0.17f;
			break;
		case "BrownTrsBox":
			setupHP(1);
			_isNeededToRunAway = true;
			_isNeededToWaitAfterRunAway = true;
			_wakeUpDistanceUnitLength = 6;
			_runVelocity = new Vector3(Common.heroRunningSpeed * 0.65f, 0, 0);
			_runAwayVelocity = new Vector3(Common.heroRunningSpeed * 0.95f, 0, 0);
			_runAwayInvokeDistanceUnitLength = 3;
			_runAwayTargetDistanceUnitLength = 7;
			_pushAwayUnitLength = 6;
			_pushAwayTimeSec = 0.3f;
			_pushDieUnitLength = 3;
			_pushDieTimeSec = 0.17f;
			break;
		case "YellowTrsBox":
			setupHP(2);
			_isNeededToRunAway = true;
			_isNeededToWaitAfterRunAway = true;
			_wakeUpDistanceUnitLength = 6;
			_runVelocity = new Vector3(Common.heroRunningSpeed * 0.42f, 0, 0);
			_runAwayVelocity = new Vector3(Common.heroRunningSpeed * 0.9f, 0, 0);
			_runAwayInvokeDistanceUnitLength = 3;
			_runAwayTargetDistanceUnitLength = 7;
			_pushAwayUnitLength = 6;
			_pushAwayTimeSec = 0.3f;
			_pushDieUnitLength = 3;
			_pushDieTimeSec = 0.17f;
			break;
		case "RedTrsBox":
			setupHP(2);
			_isNeededToRunAway = true;
			_isNeededToWaitAfterRunAway = false;
			_wakeUpDistanceUnitLength = 4;
			_runVelocity = new Vector3(Common.heroRunningSpeed * 0.75f, 0, 0);
			_runAwayVelocity = new Vector3(Common.heroRunningSpeed * 1.55f, 0, 0);
			_runAwayInvokeDistanceUnitLength = 2;
			_runAwayTargetDistanceUnitLength = 4;
			_pushAwayUnitLength = 7;
			_pushAwayTimeSec = 0.32f;
			_pushDieUnitLength = 2;
			_pushDieTimeSec = 0.15f;
			break;
		case "PurpleTrsBox":
			setupHP(3);
			_isNeededToRunAway = true;
			_isNeededToWaitAfterRunAway = false;
			_wakeUpDistanceUnitLength = 4;
			_runVelocity = new Vector3(Common.heroRunningSpeed * 0.6f, 0, 0);
			_runAwayVelocity = new Vector3(Common.heroRunningSpeed * 1.3f, 0, 0);
			_runAwayInvokeDistanceUnitLength = 2;
			_runAwayTargetDistanceUnitLength = 4;
			_pushAwayUnitLength = 7;
			_pushAwayTimeSec = 0.32f;
			_pushDieUnitLength = 2;
			_pushDieTimeSec = 0.15f;
			break;
		
		// 출현 박스
		// hp, 
		// 칼 밀림, 칼 밀림 시간, 칼 밀림 거리, 칼 밀림 속도

		case "StdTreasureBox":
			// The Std boxes use a negative wake distance, so they wake only after the hero has
			// passed them. Example: a box at unit 50 wakes once the hero reaches unit 70, because
			// 50 <= 70 + (-20).
			setupHP(1);
			_wakeUpDistanceUnitLength = -20;
			_pushAwayUnitLength = 6;
			_pushAwayTimeSec = 0.3f;
			_pushDieUnitLength = 5;
			_pushDieTimeSec = 0.22f;
			break;
		case "StdBrownTrsBox":
			setupHP(1);
			_wakeUpDistanceUnitLength = -20;
			_pushAwayUnitLength = 6;
			_pushAwayTimeSec = 0.3f;
			_pushDieUnitLength = 5;
			_pushDieTimeSec = 0.22f;
			break;
		case "StdYellowTrsBox":
			setupHP(1);
			_wakeUpDistanceUnitLength = -20;
			_pushAwayUnitLength = 6;
			_pushAwayTimeSec = 0.3f;
			_pushDieUnitLength = 5;
			_pushDieTimeSec = 0.22f;
			break;
		case "StdRedTrsBox":
			setupHP(1);
			_wakeUpDistanceUnitLength = -20;
			_pushAwayUnitLength = 6;
			_pushAwayTimeSec = 0.3f;
			_pushDieUnitLength = 5;
			_pushDieTimeSec = 0.22f;
			break;
		case "StdPurpleTrsBox":
			setupHP(5);
			_wakeUpDistanceUnitLength = -20;
			_pushAwayUnitLength = 6;
			_pushAwayTimeSec = 0.3f;
			_pushDieUnitLength = 6;
			_pushDieTimeSec = 0.3f;
			break;
		// Names not listed above leave the wake distance at its previous value and both
		// velocities at zero.
		default:
			setupHP(1);
			_isNeededToRunAway = false;
			_isNeededToWaitAfterRunAway = false;
			_pushAwayUnitLength = 8;
			_pushAwayTimeSec = 0.5f;
			_runAwayInvokeDistanceUnitLength = 2;
			_runAwayTargetDistanceUnitLength = 10;
			break;
		}
	}

	//---------------------------------------------------------------------------------------------------
	private void setupSpeed() {
		// Only wait, runaway and run set a velocity. In the other states _velocity keeps its last
		// value.
		switch(_state) {
		case State.wait:		// slow down
			_velocity = UnityEngine.Vector3.zero;
			break;
		case State.runaway:
			_velocity = _runAwayVelocity;
			break;
		case State.run:
			_velocity = _runVelocity;
			break;
		}
	}

	//---------------------------------------------------------------------------------------------------
	private void dieAndDropItems() {
		_isDead = true;
		// Marking the box dead before calling gotHitCommon lets the shared hit handling see it as
		// dead.
		gotHitCommon();

		// The effect is placed slightly left of the box and raised by _openBoxEffectPosY.
		Vector3 openBoxEffectPos = Transform.position + new Vector3(-0.01f, _openBoxEffectPosY, 0);		
		_platform.EffectManager.addEffect("OpenBoxEffect", openBoxEffectPos);
		// This tells any functions registered for the OPENBOXMONSTER incident that a box opened,
		// passing 0. The death items are dropped afterwards.
		_platform.IncidentController.callIncidentFuncs(Stage.Incident.OPENBOXMONSTER, 0);
		dropDeadItems();
	}

	//---------------------------------------------------------------------------------------------------
	private void changeState(State state) {
		// Repeated requests for the same state do nothing, so the listener fires only on real
		// changes.
		if(_state==state) {
			return;
		}
		
		_state = state;

		if(_funcState != null) {
			// Only the value passed to the listener is remapped. _state itself keeps
			// waiting_pushaway, so run can tell it apart from a plain wait.
			if(state==State.waiting_pushaway) {
				state = State.wait;
			}
			_funcState(((int)state));
		}
	}

	//---------------------------------------------------------------------------------------------------
	private void run() {
		Hero hero = _platform.Hero;
		
		// Each tick makes at most one state change, checked in the order of the branches below.
		// setupSpeed then applies the new state's velocity on the same tick.
		if(_state == State.runaway) {
            // Example: a RedBox with target 12 flees until the hero is at unit 30 and the box is
            // at unit 42 or beyond. It then waits, because _isNeededToWaitAfterRunAway is set.
            if (CurrentUnitPos >= hero.CurrentUnitPos + _runAwayTargetDistanceUnitLength) {
                if (_isNeededToWaitAfterRunAway) {
                    changeState(State.wait);
                }
                else {
                    changeState(State.run);
                }
            }
        } else if (_state == State.run) {
            // Fleeing needs the box to be on the ground and in the hero's lane, and the hero to be
            // alive. The unit gap must be exactly the invoke distance, for example the box at 42
            // with the hero at 40 and a distance of 2.
            if (_isNeededToRunAway && !IsFallingDown && CurrentLane == hero.CurrentLane && !hero.isDead()
			&& CurrentUnitPos == hero.CurrentUnitPos + _runAwayInvokeDistanceUnitLength) {

                // Fleeing also requires the box to be to the right of the hero in world x, not
                // only ahead in units.
                if (Transform.position.x > hero.Transform.position.x) {
                    changeState(State.runaway);
                }
            }
        } else if (_state == State.pushaway) {
            // A finished knock-back resumes running on the first tick after PushAwayMove stops.
            changeState(State.run);
        } else if (_state == State.waiting_pushaway) {
            changeState(State.wait);
        } else if (_state == State.not_defined) {
            // This is the first live tick after reset.
            changeState(State.wait);
        } else if (_state == State.wait &&
            CurrentUnitPos <= hero.CurrentUnitPos + _wakeUpDistanceUnitLength) {
            changeState(State.run);
        }

		// Velocity is recomputed and applied every tick after the state decision, including the
		// ticks where the state did not change.
		setupSpeed();
		applyVelocityForMonster();
	}
}

}
