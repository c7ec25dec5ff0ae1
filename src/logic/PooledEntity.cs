/*
 * Base of the level's items, obstacles, monsters and equipment: each comes from a pool of its own
 * class, goes back to it on release, and is erased from the world once behind the camera.
 */
using System;
using System.Collections.Generic;
using misc;

namespace logic {
public class PooledEntity : Entity {

	static Dictionary<Type, ObjectPool<PooledEntity>> _pools = new Dictionary<Type, ObjectPool<PooledEntity>>();

	protected bool	_isErased;
	bool			_isReleased;

	protected static void reserve(int count, params Type[] types) {
		foreach(var type in types) {
			getPool(type).reserve(count);
		}
	}

	protected static T take<T>(Type type) where T : PooledEntity {
		T entity = (T)getPool(type).getObject();
		entity._isReleased = false;
		return entity;
	}

	static ObjectPool<PooledEntity> getPool(Type type) {
		ObjectPool<PooledEntity> pool;
		if(!_pools.TryGetValue(type, out pool)) {
			pool = new ObjectPool<PooledEntity>(() => (PooledEntity)Activator.CreateInstance(type));
			_pools.Add(type, pool);
		}
		return pool;
	}

	public override void release() {
		if(_isReleased) {
			return;
		}
		_isReleased = true;
		getPool(GetType()).releaseObject(this);
	}

	public bool eraseWhenOutOfCamera() {
		if(!_isErased && !EntityManager.isBehindCamera(_platform, Transform.position.x)) {
			return false;
		}
		erase();
		return true;
	}

	internal void erase() {
		if(_isErased) {
			return;
		}
		_isErased = true;
		_platform.eraseBody(phys.GID.entity, BodyId);
	}
}

}
