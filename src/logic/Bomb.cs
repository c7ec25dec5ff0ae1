/*
 * A bomb waits (state 0) until the hero comes within fuseUnitLength units on its lane, burns its
 * fuse (state 1) for fuseSec, then explodes (state 2), hitting the hero if within the blast. A
 * touch during the wait or the fuse explodes it at once. Each state change goes to the listener.
 */
using System;
using UnityEngine;

namespace logic {
public class Bomb : Obstacle {

	const int		stateWait			   = 0;
	const int		stateFuse			   = 1;
	const int		stateExplode		   = 2;
	const float		fuseUnitLength		   = 4f;
	const float		fuseSec				   = 0.6f;
	const float		blastRadius			   = 1.35f;

	Action<int>		_funcChangeState;
	int				_state;
	uint			_explodeSeq;

	public Bomb() {
	}

	public override void reset(Platform platform, phys.BodyId id, Floor floor, string name, UnitPos pos) {
		base.reset(platform, id, floor, name, pos);
		_funcChangeState = null;
		_state = stateWait;
	}

	public void setFuncChangeState(Action<int> func) {
		_funcChangeState = func;
	}

	public override void update(uint seq) {
		if(eraseWhenOutOfCamera() || _state == stateExplode) {
			return;
		}
		Hero hero = _platform.Hero;
		if(_state == stateWait && hero.CurrentLane == CurrentLane
			&& Transform.position.x - hero.Transform.position.x < Common.laneUnitWidth * fuseUnitLength) {
			changeState(stateFuse);
			_explodeSeq = seq + (uint)(fuseSec / Common.fixedDeltaTime);
		}
		if((_state == stateFuse && seq >= _explodeSeq) || isTouchingHero()) {
			explode(hero);
		}
	}

	void explode(Hero hero) {
		changeState(stateExplode);
		float xDiff = Transform.position.x - hero.Transform.position.x;
		if(Vector2.Distance(Transform.position, hero.Transform.position) < blastRadius) {
			hero.hitByObstacle(Name, xDiff);
		}
	}

	void changeState(int state) {
		_state = state;
		if(_funcChangeState != null) {
			_funcChangeState(state);
		}
	}
}

}
