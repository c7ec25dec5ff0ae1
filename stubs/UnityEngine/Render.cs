// Stands in for Unity's Animator, renderers, particles, audio and CanvasGroup: they keep state and draw or play nothing.
using System.Collections.Generic;
using System.Text;

namespace UnityEngine
{
	public struct AnimatorStateInfo
	{
		internal int _hash;
		internal float _time;
		internal string _name;
		public bool IsName(string name) => Animator.StringToHash(name) == _hash || name == "Base Layer." + _name;
	}

	/// <summary>Keeps the parameters it is given; its state is the one last played, else "Idle", as if every transition had finished at once.</summary>
	public class Animator : Behaviour
	{
		readonly Dictionary<int, object> _params = new Dictionary<int, object>();
		int _state = StringToHash("Idle");
		string _stateName = "Idle";
		float _playedAt;

		public RuntimeAnimatorController runtimeAnimatorController { get; set; }
		public float speed { get; set; } = 1f;

		/// <summary>
		/// A trigger stays set until ResetTrigger, unlike Unity, where the transition that uses a
		/// trigger clears it.
		/// </summary>
		public void SetTrigger(string name) => _params[StringToHash(name)] = true;
		public void ResetTrigger(string name) => _params.Remove(StringToHash(name));
		public void SetBool(string name, bool value) => _params[StringToHash(name)] = value;
		public bool GetBool(string name) => GetBool(StringToHash(name));
		public bool GetBool(int id) => _params.TryGetValue(id, out object v) && v is bool b && b;
		public void SetInteger(string name, int value) => _params[StringToHash(name)] = value;

		public void Play(string stateName) => Play(stateName, -1, 0f);
		public void Play(string stateName, int layer, float normalizedTime)
		{
			_stateName = stateName;
			_state = StringToHash(stateName);
			_playedAt = Time.time - normalizedTime;
		}
		public void Play(int stateNameHash) => Play(stateNameHash, -1, 0f);
		public void Play(int stateNameHash, int layer, float normalizedTime)
		{
			_stateName = null;
			_state = stateNameHash;
			_playedAt = Time.time - normalizedTime;
		}
		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
			=> new AnimatorStateInfo { _hash = _state, _name = _stateName, _time = (Time.time - _playedAt) * speed };
		/// <summary>
		/// Does nothing, unlike Unity, where Update advances the animator by deltaTime. Here the
		/// state's time follows Time.time alone.
		/// </summary>
		public void Update(float deltaTime) { }

		/// <summary>Unity's hash of a state or parameter name (CRC-32 of its UTF-8 bytes).</summary>
		public static int StringToHash(string name)
		{
			uint crc = 0xFFFFFFFF;
			foreach (byte b in Encoding.UTF8.GetBytes(name ?? ""))
			{
				crc ^= b;
				for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320 : crc >> 1;
			}
			return (int)~crc;
		}
	}

	public class Renderer : Component
	{
		public bool enabled { get; set; } = true;
	}

	public class SpriteRenderer : Renderer
	{
		public Sprite sprite { get; set; }
		public Color color { get; set; } = Color.white;
	}

	public class ParticleSystem : Component
	{
		public struct Particle
		{
			public float lifetime { get => remainingLifetime; set => remainingLifetime = value; }
			public float remainingLifetime { get; set; }
		}

		bool _playing, _paused;
		public bool isPlaying => _playing && !_paused;
		public bool isPaused => _paused;
		/// <summary>
		/// Always 0, and GetParticles below fills nothing, whereas Unity reports and copies the
		/// particles that are alive.
		/// </summary>
		public int particleCount => 0;
		public void Play() => Play(true);
		public void Play(bool withChildren) { _playing = true; _paused = false; Children(withChildren, p => p.Play(false)); }
		public void Stop() => Stop(true);
		public void Stop(bool withChildren) { _playing = false; _paused = false; Children(withChildren, p => p.Stop(false)); }
		public void Pause() => Pause(true);
		public void Pause(bool withChildren) { if (_playing) _paused = true; Children(withChildren, p => p.Pause(false)); }
		public int GetParticles(Particle[] particles) => 0;
		void Children(bool with, System.Action<ParticleSystem> f)
		{
			if (!with) return;
			foreach (ParticleSystem p in gameObject.GetComponentsInChildren<ParticleSystem>(true)) if (p != this) f(p);
		}
	}

	public class AudioSource : Behaviour
	{
		bool _playing, _paused;
		float _startedAt;
		int _startFrame;
		public AudioClip clip { get; set; }
		public float volume { get; set; } = 1f;
		public bool loop { get; set; }
		public bool mute { get; set; }
		public bool playOnAwake { get; set; } = true;
		public bool bypassEffects { get; set; }
		public bool bypassListenerEffects { get; set; }
		public bool bypassReverbZones { get; set; }
		public float dopplerLevel { get; set; } = 1f;
		/// <summary>Playing from Play until Stop or Pause; a clip that does not loop ends after its length.</summary>
		public bool isPlaying => _playing && !_paused && clip != null && (loop || Time.frameCount == _startFrame || Time.time - _startedAt < clip.length);
		public void Play() { _playing = true; _paused = false; _startedAt = Time.time; _startFrame = Time.frameCount; }
		public void Stop() { _playing = false; _paused = false; }
		public void Pause() { if (_playing) _paused = true; }
		public void UnPause() => _paused = false;
	}

	public class CanvasGroup : Behaviour
	{
		public float alpha { get; set; } = 1f;
		public bool interactable { get; set; } = true;
		public bool ignoreParentGroups { get; set; }
	}
}
