/*
 * Keeps the stage's level elements until the camera comes near them, then creates each as its
 * entity in the entity group. Counts what the goal needs: items and monsters placed in the level
 * are determined, items monsters may drop are undetermined. EveryEntity lists the names of each
 * kind (2 obstacles, 3 items, 4 monsters) for preloading views. Items dropped by monsters wait
 * here until the next update, so no group is changed while it is being walked.
 */
using System.Collections.Generic;
using UnityEngine;

namespace logic {
public class EntityManager {

	public const int	kindObstacle		   = 2;
	public const int	kindItem			   = 3;
	public const int	kindMonster			   = 4;
	const int	kindEquipment		   = 5;

	class Placed {
		public int		kind;
		public string	name;
		public Floor	floor;
		public int		sub;
		public uint		pos;
		public string	itemsHit;
		public string	itemsDead;
	}

	class Dropped {
		public string	name;
		public Floor	floor;
		public Vector3	pos;
		public int		index;
	}

	Platform		_platform;
	List<Placed>	_placed				   = new List<Placed>();
	bool			_isSorted			   = true;
	int				_nextIndex;
	List<Dropped>	_dropped			   = new List<Dropped>();
	uint			_nextId				   = 1;

	Dictionary<string, float> _determinedItems	   = new Dictionary<string, float>();
	Dictionary<string, float> _undeterminedItems   = new Dictionary<string, float>();
	Dictionary<string, float> _determinedMonsters  = new Dictionary<string, float>();

	public Dictionary<int, HashSet<string>> EveryEntity = new Dictionary<int, HashSet<string>>();

	public EntityManager(Platform platform) {
		_platform = platform;
	}

	/// <summary>
	/// pos is the placement's start and moduleEnd the end of its module; elements past it are left
	/// out.
	/// </summary>
	public void add(logic.level.Element element, uint pos, uint moduleEnd) {
		var placed = new Placed();
		placed.name = element.name;
		placed.floor = element.lane;
		placed.sub = element.sub;
		placed.pos = pos + element.pos;
		placed.itemsHit = string.Empty;
		placed.itemsDead = string.Empty;
		if(placed.pos >= moduleEnd) {
			return;
		}

		if(element is logic.level.Obstacle) {
			placed.kind = kindObstacle;
		} else if(element is logic.level.Item) {
			placed.kind = kindItem;
			count(_determinedItems, placed.name);
		} else if(element is logic.level.Monster) {
			placed.kind = kindMonster;
			count(_determinedMonsters, placed.name);
			setDropItems(placed);
		} else if(element is logic.level.Equipment) {
			placed.kind = kindEquipment;
		} else {
			return;
		}
		if(placed.kind != kindEquipment) {
			addName(placed.kind, placed.name);
		}
		_placed.Add(placed);
		_isSorted = false;
	}

	public float getDeterminedItemCount(string name) {
		return get(_determinedItems, name);
	}

	public float getUndeterminedItemCount(string name) {
		return get(_undeterminedItems, name);
	}

	public float getDeterminedMonsterCount(string name) {
		return get(_determinedMonsters, name);
	}

	public void update(uint seq) {
		if(!_isSorted) {
			_isSorted = true;
			_placed.Sort((a, b) => a.pos.CompareTo(b.pos));
		}

		float rightX = _platform.Camera.Transform.position.x + Common.cameraWidth
			+ Common.minEntityUnitSizeOutOfCamera * Common.worldUnitWidth;
		while(_nextIndex < _placed.Count && _placed[_nextIndex].pos * Common.laneUnitWidth <= rightX) {
			spawn(_placed[_nextIndex++]);
		}

		foreach(var dropped in _dropped) {
			Item item = Item.Create(_platform, newId(), dropped.floor, 0, dropped.name);
			item.drop(dropped.pos, dropped.index);
			_platform.addBody(phys.GID.entity, item);
		}
		_dropped.Clear();
	}

	public void release() {
		_placed.Clear();
		_dropped.Clear();
		_nextIndex = 0;
	}

	//---------------------------------------------------------------------------------------------------
	// for entities
	//---------------------------------------------------------------------------------------------------
	internal void addDropItem(string name, Floor floor, Vector3 pos, int index) {
		var dropped = new Dropped();
		dropped.name = name;
		dropped.floor = floor;
		dropped.pos = pos;
		dropped.index = index;
		_dropped.Add(dropped);
	}

	/// <summary>
	/// True once x is more than minEntityUnitSizeOutOfCamera units left of the camera's left edge.
	/// </summary>
	internal static bool isBehindCamera(Platform platform, float x) {
		return x < platform.Camera.Transform.position.x - Common.minEntityUnitSizeOutOfCamera * Common.worldUnitWidth;
	}

	//---------------------------------------------------------------------------------------------------
	// private method
	//---------------------------------------------------------------------------------------------------
	void spawn(Placed placed) {
		phys.Body body;
		switch(placed.kind) {
		case kindObstacle:
			body = Obstacle.Create(_platform, newId(), placed.floor, placed.name, placed.pos);
			break;
		case kindItem:
			body = Item.Create(_platform, newId(), placed.floor, placed.sub, placed.name, placed.pos);
			break;
		case kindMonster:
			body = Monster.Create(_platform, newId(), placed.floor, placed.name, placed.pos, placed.itemsHit, placed.itemsDead);
			break;
		default:
			body = Equipment.Create(_platform, newId(), placed.floor, placed.name, placed.pos, string.Empty);
			break;
		}
		_platform.addBody(phys.GID.entity, body);
	}

	phys.BodyId newId() {
		return (phys.BodyId)(_nextId++);
	}

	/// <summary>
	/// Drops by monster name: a coin box pays a coin a hit and five when opened, other boxes three
	/// coins, a killable monster one coin; the invincible ones drop nothing.
	/// </summary>
	void setDropItems(Placed placed) {
		string name = placed.name;
		if(name == "CoinBox") {
			placed.itemsHit = "coin";
			placed.itemsDead = "coin,coin,coin,coin,coin";
		} else if(name.EndsWith("Box")) {
			placed.itemsDead = "coin,coin,coin";
		} else if(name != "Skull" && name != "Punch" && name != "RollingStone") {
			placed.itemsDead = "coin";
		}
		foreach(string item in (placed.itemsHit + "," + placed.itemsDead).Split(',')) {
			if(item != string.Empty) {
				count(_undeterminedItems, item);
				addName(kindItem, item);
			}
		}
	}

	void addName(int kind, string name) {
		HashSet<string> names;
		if(!EveryEntity.TryGetValue(kind, out names)) {
			names = new HashSet<string>();
			EveryEntity.Add(kind, names);
		}
		names.Add(name);
	}

	static void count(Dictionary<string, float> counts, string name) {
		counts[name] = get(counts, name) + 1f;
	}

	static float get(Dictionary<string, float> counts, string name) {
		float value;
		counts.TryGetValue(name, out value);
		return value;
	}
}

}
