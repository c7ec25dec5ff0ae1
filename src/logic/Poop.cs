/*
 * Poop surprises the hero once on touch: its listener plays the surprise and the hero is knocked
 * up without losing a life (BaseHero.hitByObstacle gives Poop param 3).
 */
using UnityEngine;

namespace logic {
public class Poop : Obstacle {

	VoidFunc	_funcSurprise;

	public Poop() {
	}

	public override void reset(Platform platform, phys.BodyId id, Floor floor, string name, UnitPos pos) {
		base.reset(platform, id, floor, name, pos);
		_funcSurprise = null;
	}

	public void setFuncSurprise(VoidFunc func) {
		_funcSurprise = func;
	}

	protected override void touchHero(Hero hero) {
		if(_funcSurprise != null) {
			_funcSurprise();
		}
		hero.hitByObstacle(Name);
	}
}

}
