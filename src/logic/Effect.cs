/*
 * A visual effect in the world's effect group: shown at a place for its life time, optionally
 * following a body, then erased. Effects come from a pool that Reserve fills ahead.
 */
using UnityEngine;
using misc;
using phys;

namespace logic {
	public class Effect : Body {
		const float defaultLifeTime = 1f;

		static ObjectPool<Effect> _pool = new ObjectPool<Effect>(() => new Effect());

		public string Name;
		public Sprite Sprite;
		public Color SpriteColor;

		Platform _platform;
		float _lifeTime;
		Body _followTarget;
		BodyId _followTargetId;
		Vector3 _followDiff;
		bool _isErased;
		bool _isReleased;

		public static void Reserve() {
			_pool.reserve(Common.reserveCountEffect);
		}

		internal static Effect Create(Platform platform, BodyId id, string name, Vector3 pos) {
			var effect = _pool.getObject();
			effect.reset(id);
			effect._platform = platform;
			effect.Name = name;
			effect.Sprite = null;
			effect.SpriteColor = Color.white;
			effect.setPos(pos);
			effect._lifeTime = defaultLifeTime;
			effect._followTarget = null;
			effect._isErased = false;
			effect._isReleased = false;
			return effect;
		}

		public void setLifeTime(float sec) {
			_lifeTime = sec;
		}

		// The effect keeps its offset from the target; null stops following. A target that was
		// reused under another id is no longer followed.
		public void setFollowTarget(Body target) {
			_followTarget = target;
			if (target == null) return;
			_followTargetId = target.BodyId;
			_followDiff = Transform.position - target.Transform.position;
		}

		public override void update(uint seq) {
			if (_isErased) return;

			if (_followTarget != null) {
				if (_followTarget.BodyId != _followTargetId) {
					_followTarget = null;
				}
				else {
					var pos = _followTarget.Transform.position + _followDiff;
					setPos(new Vector3(pos.x, pos.y, Transform.position.z));
				}
			}

			_lifeTime -= Common.fixedDeltaTime;
			if (_lifeTime <= 0f) {
				_isErased = true;
				_platform.eraseBody(GID.effect, BodyId);
			}
		}

		public override void release() {
			if (_isReleased) return;
			_isReleased = true;
			_followTarget = null;
			_pool.releaseObject(this);
		}
	}
}
