/*
 * A trap (Trap, Trap2, TrapForest, TrapMuted, CircularSaw) lies hidden until the hero comes within
 * protrudeUnitLength units on its lane, then protrudes once, telling its listener, and from then on
 * hits the hero on touch. TrapStatic is out from the start.
 */
using UnityEngine;

namespace logic {
public class Trap : Obstacle {

	const float		protrudeUnitLength	   = 2f;

	bool		_isProtruded;

	public Trap() {
	}

	public override void reset(Platform platform, phys.BodyId id, Floor floor, string name, UnitPos pos) {
		base.reset(platform, id, floor, name, pos);
		_isProtruded = (Name == "TrapStatic");
	}

	public void setFuncActProtrude(VoidFunc func) {
		_funcAct = func;
	}

	public override void update(uint seq) {
		if(eraseWhenOutOfCamera()) {
			return;
		}
		if(!_isProtruded) {
			Hero hero = _platform.Hero;
			if(hero.CurrentLane != CurrentLane
				|| Transform.position.x - hero.Transform.position.x >= Common.laneUnitWidth * protrudeUnitLength) {
				return;
			}
			_isProtruded = true;
			act();
		}
		base.update(seq);
	}
}

}
