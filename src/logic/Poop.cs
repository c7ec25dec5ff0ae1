/*
 * Poop surprises the hero once on touch: its listener plays the surprise and the hero is knocked
 * up without losing a life (BaseHero.hitByObstacle gives Poop param 3).
 */
using UnityEngine;

namespace logic {
public class Poop : Obstacle {

	public Poop() {
	}

	public void setFuncSurprise(VoidFunc func) {
		_funcAct = func;
	}

	protected override void touchHero(Hero hero) {
		act();
		hero.hitByObstacle(Name);
	}
}

}
