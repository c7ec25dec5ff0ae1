/*
 * Keeps one background music clip playing through this object's AudioSource and shapes its volume
 * frame by frame. AudioClips loads each clip from Resources under "Audio/" once and caches it by
 * name. initialize picks the clip and leaves it stopped, and on() starts it. off() and setSoft()
 * only set fields; Update then applies the fade as a multiplier on the saved volume. Start must
 * run before initialize or setSoft has any effect, because they use _audioSource.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public static class AudioClips {
	private static Dictionary<string, AudioClip> _audioClips = new Dictionary<string, AudioClip>();
	public static AudioClip get(string name) {
		AudioClip result;
		if (!_audioClips.TryGetValue(name, out result)) {
			result = Resources.Load("Audio/" + name) as AudioClip;
			// The result is cached even when the load returns null, so a missing clip is not
			// looked up again.
			_audioClips.Add(name, result);
		}
		return result;
	}
}

public class BGMScript : MonoBehaviour {

	private AudioSource _audioSource;
	private bool _stop = true;
	private logic.Stage _stage;

	private float _fFadeOut;		// 0이면 Audio를 멈춘다. -1이면 음량제어를 하지 않는다.
	private float _fadeOutSpeed = 1.0f;
	private float _volume;

	private bool _muted = false;
	private string _name;
	private float _softTime;
	private float _softFadeOutTarget;

	// Use this for initialization
	void Start() {
		_audioSource = GetComponent<AudioSource>();
		_audioSource.mute = _muted;
	}

	// Update is called once per frame
	void Update() {
		if (_audioSource.clip == null) {
			return;
		}
        float deltaTime = Time.deltaTime;
		if (_stop) {
			if (_fFadeOut >= 0.0f) {
				// The base volume is captured only while the multiplier is still at full level.
				// For example, with volume 0.8 and speed 1, the volume after 0.5 s is 0.8 × 0.5 =
				// 0.4.
				if (_fFadeOut == 1.0f) {
					_volume = _audioSource.volume;
				}
				_fFadeOut -= deltaTime * _fadeOutSpeed;
				_audioSource.volume = _volume * Math.Max(0.0f, _fFadeOut);

				if (_fFadeOut < 0.0f) {
					_fFadeOut = 0.0f;
					_audioSource.Pause();
				}
			}
		} else {
			if (_softTime > 0.0f) {
				_softTime -= deltaTime;
				if (_softTime < 0.0f) {
					_softTime = 0.0f;
				}
				// Dip: at speed 4 the multiplier falls from 1.0 to the 0.6 target in 0.1 s. It
				// holds there until the 1.5 s soft time runs out.
				if (_fFadeOut >= _softFadeOutTarget) {
					if (_fFadeOut == 1.0f) {
						_volume = _audioSource.volume;
					}
					_fFadeOut -= deltaTime * _fadeOutSpeed;

					if (_fFadeOut < _softFadeOutTarget) {
						_fFadeOut = _softFadeOutTarget;
					}
					_audioSource.volume = _volume * Math.Max(0.0f, _fFadeOut);
				}
			} else if (_fFadeOut < 1.0f) {

				// Recovery always runs at 1 per second, whatever the fade speed. So a 0.6 dip
				// returns to full in 0.4 s.
				_fFadeOut += deltaTime;
				if (_fFadeOut > 1.0f) {
					_fFadeOut = 1.0f;
				}

				_audioSource.volume = _volume * _fFadeOut;
			}
		}
	}

	public void initialize(logic.Stage stage, string name, bool needLoop) {
		_stage = stage;

		if (name == string.Empty) {
			_audioSource.clip = null;
		} else {
			_name = name;

			_audioSource.clip = AudioClips.get(name);
			_audioSource.loop = needLoop;
		}

		_stop = true;
		_volume = 1.0f;
	}

	public void release() {
		_audioSource.clip = null;
	}

	public void reposition() {
	}

	public void on() {
		if (!_stop) {
			return;
		}
		_stop = false;
		if (_audioSource.isPlaying) {
			_audioSource.UnPause();
		} else {
			_audioSource.Play();
		}
	}

	public void off(float fadeOutSpeed = 1.0f) {
		_stop = true;
		_fadeOutSpeed = fadeOutSpeed;
	}

	public void setSoft() {
		_softTime = 1.5f;
		_softFadeOutTarget = 0.6f;
		_fadeOutSpeed = 4.0f;
	}

	public void setMute(bool mute) {
		// The flag is kept so that Start applies it when setMute is called before the AudioSource
		// is fetched.
		_muted = mute;

		if (_audioSource != null) {
			_audioSource.mute = mute;
		}
	}

	public string getName() {
		return _name;
	}
}
