/*
 * An item on a lane, raised by sub thirds of a lane when sub is not 0. The hero picks it up by
 * touch: coins (bit, coin, ring, worth Common.coinValue*) add to the run's coins, doubled by the
 * double-coins boost; every item is offered to the goal and counted as collected. With the magnet
 * boost on, items near the hero are pulled in. Items dropped by monsters pop up and fall back onto
 * their lane. A picked-up item stays a moment for its finish animation, then is erased.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace logic {
/// <summary>
/// Instances are pooled: Create takes one from the pool and reset rewrites every per-use field, so
/// a field added here needs a line in reset or it keeps the value from the item's previous use.
/// </summary>
public class Item : PooledEntity {

	public class ItemType {
		public string	name;
		public int		coinValue;
		public bool		isSmall;
	}

	const float		finishSec			   = 0.5f;

	/// <summary>
	/// Shared by all items and filled lazily by typeOf, one ItemType per name; entries are never
	/// removed, so every item of one name shares one instance.
	/// </summary>
	static Dictionary<string, ItemType> _types = new Dictionary<string, ItemType>();

	ItemType		_type;
	int				_sub;
	float			_groundPosY;
	Action<int>		_funcGetItem;
	bool			_isObtained;
	uint			_eraseSeq;
	bool			_isMagnetized;
	bool			_isDropping;

	public Item() {
	}

	//---------------------------------------------------------------------------------------------------
	// factory
	//---------------------------------------------------------------------------------------------------
	public static void Reserve() {
		reserve(Common.reserveCountItem, typeof(Item));
	}

	public static Item Create(Platform platform, phys.BodyId id, Floor floor, int sub, string name, UnitPos pos = default(UnitPos)) {
		Item item = take<Item>(typeof(Item));
		item.reset(platform, id, floor, sub, name, pos);
		return item;
	}

	/// <summary>
	/// Only the exact names bit, coin and ring get a coin value; any other name keeps 0, so obtain
	/// treats it as a non-coin. For example "ring_s" gets 0 coins but isSmall true, since the small
	/// test matches a prefix.
	/// </summary>
	static ItemType typeOf(string name) {
		ItemType type;
		if(_types.TryGetValue(name, out type)) {
			return type;
		}
		type = new ItemType();
		type.name = name;
		switch(name) {
		case "bit":
			type.coinValue = Common.coinValueBit;
			break;
		case "coin":
			type.coinValue = Common.coinValueCoin;
			break;
		case "ring":
			type.coinValue = Common.coinValueRing;
			break;
		}
		type.isSmall = name == "bit" || name == "wing_s" || name.StartsWith("ring_s");
		_types.Add(name, type);
		return type;
	}

	//---------------------------------------------------------------------------------------------------
	// public method
	//---------------------------------------------------------------------------------------------------
	void reset(Platform platform, phys.BodyId id, Floor floor, int sub, string name, UnitPos pos) {
		reset(platform, id, Common.basicItemRadius);
		Name = name;
		_type = typeOf(name);
		_sub = sub;
		_velocity = Vector3.zero;
		// Centres the item in its unit cell: unit 3 gives x = 3.5 × laneUnitWidth.
		setPosX(((long)pos + 0.5f) * Common.laneUnitWidth);
		moveToLane(floor);
		// The lane's height is read after moveToLane and kept as the landing height for fall, so a
		// dropped item lands on the lane itself and not at its sub height.
		_groundPosY = Transform.position.y;
		setPosY(_groundPosY + sub * Common.lanesSubYDistance);
		Shadow = true;

		_funcGetItem = null;
		_isObtained = false;
		_isMagnetized = false;
		_isDropping = false;
		_isErased = false;
	}

	public ItemType getItemType() {
		return _type;
	}

	public int getSub() {
		return _sub;
	}

	/// <summary>
	/// Called with 1 when the item counted for the goal, otherwise with 0.
	/// </summary>
	public void setFuncGetItem(Action<int> func) {
		_funcGetItem = func;
	}

	public override void update(uint seq) {
		if(eraseWhenOutOfCamera()) {
			return;
		}
		// An obtained item skips everything below until its erase tick; without this return the
		// hero, still touching it, would obtain it again on every tick.
		if(_isObtained) {
			if(seq >= _eraseSeq) {
				erase();
			}
			return;
		}

		Stage stage = _platform as Stage;
		Hero hero = _platform.Hero;
		if(_isDropping) {
			fall();
		}
		// Only reset clears _isMagnetized, so a pulled item keeps moving toward the hero after the
		// boost ends; starting the pull stops any drop and zeroes velocity, so the pull begins
		// from rest.
		if(!_isMagnetized && stage != null && stage.Game.boosts.isOn(Boosts.Type.MAGNET)
			&& Vector2.Distance(Transform.position, hero.Transform.position) < Common.boostMagnetMaxDist) {
			_isMagnetized = true;
			_isDropping = false;
			_velocity = Vector3.zero;
		}
		if(_isMagnetized) {
			pull(hero);
		}

		if(!hero.isDead() && Vector2.Distance(Transform.position, hero.Transform.position) < Common.heroTouchRadiusForItem) {
			obtain(seq, stage);
		}
	}

	//---------------------------------------------------------------------------------------------------
	// for the entity manager
	//---------------------------------------------------------------------------------------------------
	internal void drop(Vector3 pos, int index) {
		setPosX(pos.x);
		setPosY(pos.y);
		// Items from one drop fan out by index: index 0 moves forward at 0.2 × heroRunningSpeed
		// and index 2 at 0.4 ×, each launched upward at half a one-lane jump.
		_velocity = new Vector3(Common.heroRunningSpeed * (0.2f + 0.1f * index), Common.initialVelForOneLaneJump.y * 0.5f, 0f);
		_isDropping = true;
	}

	//---------------------------------------------------------------------------------------------------
	// private method
	//---------------------------------------------------------------------------------------------------
	void fall() {
		_velocity.y += Common.gravity.y * Common.fixedDeltaTime;
		applyVelocity();
		// Landing is checked only while moving down, so an item launched from below its lane
		// height is not snapped back on the way up.
		if(_velocity.y < 0f && Transform.position.y <= _groundPosY) {
			setPosY(_groundPosY);
			_velocity = Vector3.zero;
			_isDropping = false;
		}
	}

	void pull(Hero hero) {
		Vector2 diff = hero.Transform.position - Transform.position;
		float dist = diff.magnitude;
		if(dist <= 0f) {
			return;
		}
		// Acceleration falls with the square of distance, but the distance is floored at
		// boostMagnetInitDist so a very close item gets no huge push; the speed cap then bounds
		// the result.
		float minDist = Common.boostMagnetInitDist;
		float acc = Common.boostMagnetCoef / Mathf.Max(dist * dist, minDist * minDist);
		Vector3 velocity = _velocity + (Vector3)(diff / dist * acc * Common.fixedDeltaTime);
		if(velocity.magnitude > Common.boostMagnetMaxSpeed) {
			velocity = velocity.normalized * Common.boostMagnetMaxSpeed;
		}
		_velocity = velocity;
		applyVelocity();
	}

	void obtain(uint seq, Stage stage) {
		_isObtained = true;
		// Finish time in whole ticks, truncated: if fixedDeltaTime were 0.02, 0.5 s gives 25
		// ticks.
		_eraseSeq = seq + (uint)(finishSec / Common.fixedDeltaTime);

		Vector3 pos = Transform.position;
		int coins = _type.coinValue;
		bool isTarget = false;
		if(stage != null) {
			Game game = stage.Game;
			if(coins > 0) {
				if(game.boosts.isOn(Boosts.Type.DOUBLECOINS)) {
					coins *= 2;
				}
				game.gainCoins(coins);
				// The effect name carries the final amount, so a doubled value of 5 asks for
				// NumGold10Effect.
				_platform.EffectManager.addEffect("NumGold" + coins + "Effect", pos);
			}
			isTarget = game.Goal.isTargetItemAndObtainLogically(Name);
			game.Goal.obtainItem(Name);
			game.collectItem(Name, 1);
		}

		_platform.EffectManager.addEffect(_type.isSmall ? "PickupSmallEffect" : "PickupEffect", pos);
		SoundManager sound = SoundManager.Instance();
		// Sound priority is target, then coin, then default. Without a stage, coins keeps the
		// type's value, so a coin item still plays the coin sound.
		if(isTarget) {
			_platform.EffectManager.addEffect("TargetItemEffect", pos);
			sound.play(sound.soundGainTarget);
		} else if(coins > 0) {
			sound.play(sound.soundGetItemCoin);
		} else {
			sound.play(sound.soundGetItemDefault);
		}

		if(_funcGetItem != null) {
			_funcGetItem(isTarget ? 1 : 0);
		}
	}
}

}
