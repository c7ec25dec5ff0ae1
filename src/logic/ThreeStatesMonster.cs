/*
 * A walking slime with three states: run, pushaway after a hit, and die. It walks toward -x at a
 * speed set by name, falls through holes, and is knocked back by each hit that leaves it alive; the
 * killing hit reports die and the base kills it. State changes go to an optional int listener.
 */
using UnityEngine;
using misc;
using logic.move;

namespace logic {
public class ThreeStatesMonster : FallingDownMonster {

	public enum State {
		run,
		pushaway,
		die,
		not_defined
	}

	public delegate void FuncState(int state);

	PushAwayMove	_pushAwayMove		   = new PushAwayMove();
	State			_state				   = State.not_defined;
	Vector3			_runVelocity;
	int				_pushAwayUnitLength;
	float			_pushAwayTimeSec;
	FuncState		_funcState			   = null;

	public ThreeStatesMonster() {
	}

	public override void reset(Platform platform, phys.BodyId id, Floor floor, string name, UnitPos pos, string itemsHit, string itemsDead) {
		base.reset(platform, id, floor, name, pos, itemsHit, itemsDead);

		setup();
		_pushAwayMove.reset();
		_funcState = null;
		_state = State.run;

		resetDropItems(itemsHit, itemsDead);
	}

	public override void update(uint seq) {
		if(!updateCommon(seq)) {
			return;
		}

		checkLane();

		float posX = Transform.position.x;
		float posY = Transform.position.y;
		if(_fallingDownMove.update(seq, ref posY)) {
			setPosY(posY);
		}

		if(_pushAwayMove.update(seq, ref posX)) {
			setPosX(posX);
			return;
		}

		if(_state == State.pushaway) {
			changeState(State.run);
		}
		_velocity = _runVelocity;
		applyVelocityForMonster();

		if(!_canHitHero) {
			return;
		}

		Hero hero = _platform.Hero;
		if(Vector2.Distance(Transform.position, hero.Transform.position) < Common.heroTouchRadius
			&& hero.isVulnerable() && hero.CurrentLane == CurrentLane) {
			hero.hitByMonster(Name);
		}
	}

	public void setFuncState(FuncState func) {
		_funcState = func;
	}

	protected override bool checkGotHit() {
		return _state != State.pushaway;
	}

	protected override void justGotHit() {
		base.justGotHit();
		_pushAwayMove.act(_platform.CurrentState.Sequence, Transform.position.x, _pushAwayTimeSec, _pushAwayUnitLength, _velocity.x);
		changeState(State.pushaway);
	}

	protected override void deadAfterGotHit() {
		changeState(State.die);
		base.deadAfterGotHit();
	}

	void setup() {
		Shadow = true;
		_pushAwayUnitLength = 4;
		_pushAwayTimeSec = 0.25f;

		switch(Name) {
		case "SlimeCap":
			setupHP(2);
			_runVelocity = new Vector3(-Common.heroRunningSpeed * 0.15f, 0, 0);
			break;
		case "SlimeMustache":
			setupHP(3);
			_runVelocity = new Vector3(-Common.heroRunningSpeed * 0.2f, 0, 0);
			_pushAwayUnitLength = 3;
			break;
		default:
			setupHP(1);
			_runVelocity = new Vector3(-Common.heroRunningSpeed * 0.1f, 0, 0);
			break;
		}
	}

	void changeState(State state) {
		if(_state == state) {
			return;
		}
		_state = state;
		if(_funcState != null) {
			_funcState((int)state);
		}
	}
}

}
