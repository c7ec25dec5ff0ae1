/*
 * Base of every monster. reset places it at the centre of a unit cell on its lane with the basic
 * HP, and subclasses then load their tuning by name. A hit lands once per attack id: above zero HP
 * it reports the hit and drops the hit items, at zero deadAfterGotHit runs, which by default kills
 * the monster, drops its items, reports the kill and throws the body away. Lane tiles add speed
 * while on the ground. Create picks the class by name from per-class pools filled by Reserve.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace logic {
public class Monster : PooledEntity {

	const float		thrownLifeSec		   = 1.5f;

	protected int		_hp;
	protected bool		_canHitHero;
	protected bool		_isDead;
	protected bool		_isInvincible;
	protected Vector3	_velocityAdd;

	int					_hpMax;
	int					_lastAttackId;
	Action<int, int>	_funcHit;
	List<string>		_itemsHit			   = new List<string>();
	List<string>		_itemsDead			   = new List<string>();
	Thrower				_thrower			   = new Thrower();
	bool				_isThrown;
	uint				_thrownOverSeq;

	public Monster() {
	}

	//---------------------------------------------------------------------------------------------------
	// factory
	//---------------------------------------------------------------------------------------------------
	public static void Reserve() {
		reserve(Common.reserveCountEachMonster, typeof(GroundMonster), typeof(FlyingMonster), typeof(BoxMonster),
			typeof(FourStatesMonster), typeof(ThreeStatesMonster), typeof(WaitAndGoMonster));
	}

	public static Monster Create(Platform platform, phys.BodyId id, Floor floor, string name,
		UnitPos pos = default(UnitPos), string itemsHit = "", string itemsDead = "") {

		Monster monster = take<Monster>(classOf(name));
		monster.reset(platform, id, floor, name, pos, itemsHit, itemsDead);
		return monster;
	}

	static Type classOf(string name) {
		switch(name) {
		case "Bee":
		case "FireFly":
			return typeof(FlyingMonster);
		case "SktSword":
			return typeof(FourStatesMonster);
		case "SlimeBasic":
		case "SlimeCap":
		case "SlimeMustache":
			return typeof(ThreeStatesMonster);
		case "Bat":
		case "Arrow":
			return typeof(WaitAndGoMonster);
		}
		if(name.EndsWith("Box")) {
			return typeof(BoxMonster);
		}
		return typeof(GroundMonster);
	}

	//---------------------------------------------------------------------------------------------------
	// public method
	//---------------------------------------------------------------------------------------------------
	public virtual void reset(Platform platform, phys.BodyId id, Floor floor,
		string name, UnitPos pos, string itemsHit, string itemsDead) {

		reset(platform, id, Common.basicMonsterRadius);
		Name = name;
		_velocity = Vector3.zero;
		_velocityAdd = Vector3.zero;
		setScale(1f);
		setPosX(((long)pos + 0.5f) * Common.laneUnitWidth);
		moveToLane(floor);
		setPosZ(ZOrder.monster);

		Shadow = true;
		_canHitHero = true;
		_isDead = false;
		_isInvincible = false;
		_isThrown = false;
		_isErased = false;
		_lastAttackId = -1;
		_funcHit = null;
		setupHP(Common.basicMonsterHP);
		resetDropItems(itemsHit, itemsDead);
	}

	public bool IsDead {
		get { return _isDead; }
	}

	public bool isVulnerable() {
		return !_isDead && !_isInvincible && !_isThrown && !_isErased;
	}

	public bool gotHit(int power, int attackId) {
		if(!isVulnerable() || attackId == _lastAttackId || !checkGotHit()) {
			return false;
		}
		_lastAttackId = attackId;
		_hp -= power;
		if(_hp > 0) {
			justGotHit();
		} else {
			deadAfterGotHit();
		}
		return true;
	}

	public void setFuncHit(Action<int, int> func) {
		_funcHit = func;
	}

	/// <summary>
	/// False while the monster should not act this tick: erased, thrown away after death, dead, or
	/// the stage not running. A thrown body is moved by the thrower here.
	/// </summary>
	public bool updateCommon(uint seq) {
		if(eraseWhenOutOfCamera()) {
			return false;
		}
		if(_isThrown) {
			_thrower.updateTransform(seq, this);
			if(seq >= _thrownOverSeq || Transform.scale.x <= 0f) {
				erase();
			}
			return false;
		}
		if(_isDead) {
			return false;
		}
		Stage stage = _platform as Stage;
		if(stage != null && stage.StateController.CurrentState != Stage.State.RUN) {
			return false;
		}
		return true;
	}

	public void checkLane() {
		_velocityAdd = Vector3.zero;
		FallingDownMonster falling = this as FallingDownMonster;
		if(falling != null && falling.IsFallingDown) {
			return;
		}
		var laneDatum = getCurrentLaneDatum(_floor);
		if(laneDatum == LaneType.speed || laneDatum == LaneType.speed_end) {
			_velocityAdd.x = Common.speedTileSpeedForMonster;
		} else if(laneDatum == LaneType.slow || laneDatum == LaneType.slow_end) {
			_velocityAdd.x = Common.slowTileSpeedForMonster;
		}
	}

	public void applyVelocityForMonster() {
		Vector3 velocity = _velocity;
		_velocity += _velocityAdd;
		applyVelocity();
		_velocity = velocity;
	}

	public void setupHP(int hp) {
		_hp = hp;
		_hpMax = hp;
	}

	/// <summary>
	/// Each list is item names separated by commas; EntityManager gives them by monster name.
	/// </summary>
	public void resetDropItems(string itemsHit, string itemsDead) {
		fillItems(_itemsHit, itemsHit);
		fillItems(_itemsDead, itemsDead);
	}

	public void dropDeadItems() {
		dropItems(_itemsDead);
	}

	public void gotHitCommon() {
		if(_funcHit != null) {
			_funcHit(_hp, _hpMax);
		}
		if(_isDead) {
			_platform.IncidentController.callIncidentFuncs(Stage.Incident.MONSTERDEAD, 0);
		}
	}

	public void showDeadEffect() {
		var effect = _platform.EffectManager.addEffect("MonsterDeadFollowEffect", Transform.position);
		effect.setFollowTarget(this);
	}

	//---------------------------------------------------------------------------------------------------
	// override points
	//---------------------------------------------------------------------------------------------------
	protected virtual bool checkGotHit() {
		return true;
	}

	protected virtual void justGotHit() {
		gotHitCommon();
		_platform.EffectManager.addEffect("MonsterHitEffect", Transform.position);
		dropItems(_itemsHit);
	}

	/// <summary>
	/// Kills the monster for good: the kill counts for the game and the body is thrown away.
	/// </summary>
	protected virtual void deadAfterGotHit() {
		_isDead = true;
		_canHitHero = false;
		gotHitCommon();
		showDeadEffect();
		dropDeadItems();

		Stage stage = _platform as Stage;
		if(stage != null) {
			stage.Game.killMonster(Name);
		}

		uint seq = _platform.CurrentState.Sequence;
		_thrower.reset(_platform);
		_thrower.start(seq, Transform.position);
		_isThrown = true;
		_thrownOverSeq = seq + (uint)(thrownLifeSec / Common.fixedDeltaTime);
	}

	//---------------------------------------------------------------------------------------------------
	// for the falling move
	//---------------------------------------------------------------------------------------------------
	internal void landOn(Floor floor) {
		moveToLane(floor);
	}

	//---------------------------------------------------------------------------------------------------
	// private method
	//---------------------------------------------------------------------------------------------------
	void dropItems(List<string> items) {
		for(int i = 0; i < items.Count; i++) {
			_platform.EntityManager.addDropItem(items[i], CurrentLane, Transform.position, i);
		}
	}

	static void fillItems(List<string> list, string items) {
		list.Clear();
		if(string.IsNullOrEmpty(items)) {
			return;
		}
		foreach(string item in items.Split(',')) {
			if(item != string.Empty) {
				list.Add(item);
			}
		}
	}
}

}
