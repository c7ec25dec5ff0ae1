/*
 * A flying monster that waits in place until the hero comes within its wake distance, then goes
 * straight at the hero along -x at a speed set by name. It touches the hero at most once. Every
 * state change (wait, go, die) is reported to an optional listener.
 */
using UnityEngine;
using misc;

namespace logic {
public class WaitAndGoMonster : Monster {

	public enum State {
		wait,
		go,
		die,
		not_defined
	}

	public delegate void FuncState(int state);

	State		_state				   = State.not_defined;
	Vector3		_goVelocity;
	int			_wakeUpDistanceUnitLength;
	FuncState	_funcState			   = null;

	public WaitAndGoMonster() {
	}

	public override void reset(Platform platform, phys.BodyId id, Floor floor, string name, UnitPos pos, string itemsHit, string itemsDead) {
		base.reset(platform, id, floor, name, pos, itemsHit, itemsDead);

		setPosZ(ZOrder.front_monster);
		setup();
		_funcState = null;
		_state = State.wait;

		resetDropItems(itemsHit, itemsDead);
	}

	public override void update(uint seq) {
		if(!updateCommon(seq)) {
			return;
		}

		Hero hero = _platform.Hero;
		if(_state == State.wait && CurrentUnitPos <= hero.CurrentUnitPos + _wakeUpDistanceUnitLength) {
			changeState(State.go);
		}
		if(_state != State.go) {
			return;
		}
		_velocity = _goVelocity;
		applyVelocityForMonster();

		if(!_canHitHero) {
			return;
		}
		if(Vector2.Distance(Transform.position, hero.Transform.position) < Common.heroTouchRadius
			&& hero.isVulnerable() && hero.CurrentLane == CurrentLane) {
			hero.hitByMonster(Name);
			_canHitHero = false;
		}
	}

	public void setFuncState(FuncState func) {
		_funcState = func;
	}

	protected override void deadAfterGotHit() {
		changeState(State.die);
		base.deadAfterGotHit();
	}

	void setup() {
		Shadow = false;
		switch(Name) {
		case "Arrow":
			_wakeUpDistanceUnitLength = 12;
			_goVelocity = new Vector3(-Common.heroRunningSpeed * 2.5f, 0, 0);
			break;
		default:
			_wakeUpDistanceUnitLength = 8;
			_goVelocity = new Vector3(-Common.heroRunningSpeed * 1.2f, 0, 0);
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
