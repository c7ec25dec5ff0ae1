/*
 * Base of fixed equipment placed on a lane: signposts, shops, portals, stones, trees and the
 * village's objects. It erases itself once behind the camera. A tutorial HelpSignpost tells the
 * hero where it stands once the hero passes it, so a death soon after respawns near it. Create
 * picks the class by name from per-class pools filled by Reserve; names without a class of their
 * own are plain equipment.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using misc;

namespace logic {
public class Equipment : Entity {

	static Dictionary<Type, ObjectPool<Equipment>> _pools = new Dictionary<Type, ObjectPool<Equipment>>();

	bool	_isPassed;
	bool	_isErased;
	bool	_isReleased;

	public Equipment() {
	}

	//---------------------------------------------------------------------------------------------------
	// factory
	//---------------------------------------------------------------------------------------------------
	public static void Reserve() {
		foreach(var type in new Type[] { typeof(Equipment), typeof(PanelReady), typeof(ShopTent), typeof(Portal), typeof(Stone), typeof(Tree) }) {
			getPool(type).reserve(Common.reserveCountEachEquipment);
		}
	}

	public static Equipment Create(Platform platform, phys.BodyId id, Floor floor, string name, UnitPos pos, string option) {
		Equipment equipment = getPool(classOf(name)).getObject();
		equipment._isReleased = false;
		equipment.reset(platform, id, floor, name, pos, option);
		return equipment;
	}

	static Type classOf(string name) {
		switch(name) {
		case "PanelReady":
			return typeof(PanelReady);
		case "ShopTent":
			return typeof(ShopTent);
		case "Portal":
			return typeof(Portal);
		}
		if(name.StartsWith("Stone")) {
			return typeof(Stone);
		}
		if(name.StartsWith("Tree")) {
			return typeof(Tree);
		}
		return typeof(Equipment);
	}

	static ObjectPool<Equipment> getPool(Type type) {
		ObjectPool<Equipment> pool;
		if(!_pools.TryGetValue(type, out pool)) {
			pool = new ObjectPool<Equipment>(() => (Equipment)Activator.CreateInstance(type));
			_pools.Add(type, pool);
		}
		return pool;
	}

	//---------------------------------------------------------------------------------------------------
	// public method
	//---------------------------------------------------------------------------------------------------
	public virtual void reset(Platform platform, phys.BodyId id, Floor floor, string name, UnitPos pos, string option) {
		reset(platform, id, Common.basicEquipmentRadius);
		Name = name;
		_velocity = Vector3.zero;
		setPosX(((long)pos + 0.5f) * Common.laneUnitWidth);
		moveToLane(floor);
		Shadow = true;
		_isPassed = false;
		_isErased = false;
	}

	public override void release() {
		if(_isReleased) {
			return;
		}
		_isReleased = true;
		getPool(GetType()).releaseObject(this);
	}

	public override void update(uint seq) {
		if(eraseWhenOutOfCamera()) {
			return;
		}
		base.update(seq);

		if(Name != "HelpSignpost" || _isPassed || !(_platform is Stage)) {
			return;
		}
		Hero hero = _platform.Hero;
		if(hero.Transform.position.x >= Transform.position.x) {
			_isPassed = true;
			hero.setLastHelpSignpostPos(Transform.position.x, CurrentLane);
		}
	}

	public bool eraseWhenOutOfCamera() {
		if(!_isErased && !EntityManager.isBehindCamera(_platform, Transform.position.x)) {
			return false;
		}
		_isErased = true;
		_platform.eraseBody(phys.GID.entity, BodyId);
		return true;
	}
}

}
