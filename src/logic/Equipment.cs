/*
 * Base of fixed equipment placed on a lane: signposts, shops, portals, stones, trees and the
 * village's objects. It erases itself once behind the camera. A tutorial HelpSignpost tells the
 * hero where it stands once the hero passes it, so a death soon after respawns near it. Create
 * picks the class by name from per-class pools filled by Reserve; names without a class of their
 * own are plain equipment.
 */
using System;
using UnityEngine;

namespace logic {
public class Equipment : PooledEntity {

	bool	_isPassed;

	public Equipment() {
	}

	//---------------------------------------------------------------------------------------------------
	// factory
	//---------------------------------------------------------------------------------------------------
	public static void Reserve() {
		reserve(Common.reserveCountEachEquipment, typeof(Equipment), typeof(PanelReady), typeof(ShopTent), typeof(Portal), typeof(Stone), typeof(Tree));
	}

	public static Equipment Create(Platform platform, phys.BodyId id, Floor floor, string name, UnitPos pos, string option) {
		Equipment equipment = take<Equipment>(classOf(name));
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
}

}
