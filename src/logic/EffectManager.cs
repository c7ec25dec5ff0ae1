using UnityEngine;
using phys;

namespace logic {
	// Puts effects into the world's effect group, each under a new id.
	public class EffectManager {
		Platform _platform;
		uint _nextId = 1;

		public EffectManager(Platform platform) {
			_platform = platform;
		}

		public Effect addEffect(string name, Vector3 pos) {
			var effect = Effect.Create(_platform, (BodyId)(_nextId++), name, pos);
			_platform.addBody(GID.effect, effect);
			return effect;
		}
	}
}
