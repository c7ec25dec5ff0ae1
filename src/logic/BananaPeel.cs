/*
 * A banana peel (BananaPeel, BananaPeelBlue, BananaPeelRed) makes the hero slip once on touch:
 * BaseHero.pushedByObstacle launches it by the peel coefficient of its colour and scales its x
 * speed by the speed rate. The basic peel slows, the blue one speeds up, the red one nearly stops.
 */
using UnityEngine;

namespace logic {
public class BananaPeel : Obstacle {

	public static float basicBananaPeelCoef	   = 0.5f;
	public static float basicBananaSpeedRate   = 0.6f;
	public static float blueBananaPeelCoef	   = 0.4f;
	public static float blueBananaSpeedRate	   = 1.5f;
	public static float redBananaPeelCoef	   = 0.9f;
	public static float redBananaSpeedRate	   = 0.3f;

	public BananaPeel() {
	}

	public void setFuncActPeel(VoidFunc func) {
		_funcAct = func;
	}

	protected override void touchHero(Hero hero) {
		act();
		hero.pushedByObstacle(Name);
	}
}

}
