/*
 * A static obstacle on a lane that acts once when the hero touches it on its lane. Fire burns the
 * hero (with a shield on it only knocks the hero up and spends the shield), jumpers push the hero
 * up (Jumper2 high) and also launch ground monsters walking over them, speed and slow tiles add or
 * take x speed, and any other name hits the hero. Create picks the class by name from per-class
 * pools filled by Reserve; ObstacleView casts traps, bombs, banana peels and poop to their classes.
 */
using System;
using UnityEngine;

namespace logic {
public class Obstacle : PooledEntity {

	protected VoidFunc	_funcAct; // the view's listener of traps, banana peels and poop
	bool				_isTouched;

	public Obstacle() {
	}

	//---------------------------------------------------------------------------------------------------
	// factory
	//---------------------------------------------------------------------------------------------------
	public static void Reserve() {
		reserve(Common.reserveCountEachObstacle, typeof(Obstacle), typeof(Trap), typeof(Bomb), typeof(BananaPeel), typeof(Poop));
	}

	public static Obstacle Create(Platform platform, phys.BodyId id, Floor floor, string name, UnitPos pos = default(UnitPos)) {
		Obstacle obstacle = take<Obstacle>(classOf(name));
		obstacle.reset(platform, id, floor, name, pos);
		return obstacle;
	}

	static Type classOf(string name) {
		switch(name) {
		case "Trap":
		case "Trap2":
		case "TrapForest":
		case "TrapStatic":
		case "TrapMuted":
		case "CircularSaw":
			return typeof(Trap);
		case "Bomb":
			return typeof(Bomb);
		case "Poop":
			return typeof(Poop);
		}
		if(name.StartsWith("BananaPeel")) {
			return typeof(BananaPeel);
		}
		return typeof(Obstacle);
	}

	//---------------------------------------------------------------------------------------------------
	// public method
	//---------------------------------------------------------------------------------------------------
	public virtual void reset(Platform platform, phys.BodyId id, Floor floor, string name, UnitPos pos) {
		reset(platform, id, Common.basicObstacleRadius);
		Name = name;
		_velocity = Vector3.zero;
		setPosX(((long)pos + 0.5f) * Common.laneUnitWidth);
		moveToLane(floor);
		Shadow = !isTile();
		_isTouched = false;
		_funcAct = null;
		_isErased = false;
	}

	public override void update(uint seq) {
		if(eraseWhenOutOfCamera()) {
			return;
		}
		if(Name == "Jumper" || Name == "Jumper2") {
			pushUpMonsters();
		}
		if(_isTouched || !isTouchingHero()) {
			return;
		}
		_isTouched = true;
		touchHero(_platform.Hero);
	}

	//---------------------------------------------------------------------------------------------------
	// for subclasses
	//---------------------------------------------------------------------------------------------------
	protected void act() {
		if(_funcAct != null) {
			_funcAct();
		}
	}

	protected bool isTouchingHero() {
		Hero hero = _platform.Hero;
		return hero.CurrentLane == CurrentLane
			&& Vector2.Distance(Transform.position, hero.Transform.position) < Common.heroTouchRadius;
	}

	protected virtual void touchHero(Hero hero) {
		switch(Name) {
		case "Fire":
			Stage stage = _platform as Stage;
			if(stage != null && stage.Game.boosts.isOn(Boosts.Type.SHIELD)) {
				hero.hitByObstacle(Name);
			} else {
				hero.burn();
			}
			break;
		case "Jumper":
		case "Jumper2":
			hero.pushUp(Name == "Jumper2" ? 2 : 1);
			SoundManager.Instance().play(SoundManager.Instance().soundJumper);
			break;
		case "SpeedTile":
			hero.accX(Common.heroAccSpeedXBig);
			_platform.EffectManager.addEffect("SpeedUpEffect", hero.Transform.position);
			break;
		case "SlowTile":
			hero.accX(-Common.heroAccSpeedXSmall);
			break;
		default:
			hero.hitByObstacle(Name, Transform.position.x - hero.Transform.position.x);
			break;
		}
	}

	//---------------------------------------------------------------------------------------------------
	// private method
	//---------------------------------------------------------------------------------------------------
	bool isTile() {
		return Name == "Jumper" || Name == "Jumper2" || Name == "SpeedTile" || Name == "SlowTile";
	}

	void pushUpMonsters() {
		foreach(var pair in _platform.getGroup(phys.GID.entity).Bodies) {
			FallingDownMonster monster = pair.Value as FallingDownMonster;
			if(monster == null || monster.CurrentLane != CurrentLane || monster.IsFallingDown) {
				continue;
			}
			if(Mathf.Abs(monster.Transform.position.x - Transform.position.x) < Common.laneUnitWidth * 0.5f) {
				monster.pushUp(Name == "Jumper2" ? 2 : 1);
			}
		}
	}
}

}
