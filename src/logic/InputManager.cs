/*
 * Reads the player's input once per frame (the first update after setNeedToCheckInput). Escape,
 * the Android back key, runs the function on top of the back stack, which the popups push and pop.
 * On a stage the hero is steered by touches: a touch that begins on the up button group
 * (/Interface/UpBtn, UpBtnSub) jumps up, one on the down group jumps down, and its end ends that
 * input. Touches are not taken while the platform is paused or a stage is not running.
 */
using System.Collections.Generic;
using UnityEngine;
using misc;

namespace logic {
	public class InputManager {
		Platform _platform;
		bool _needToCheckInput = true;
		List<VoidFunc> _androidBackFuncs = new List<VoidFunc>();
		Dictionary<int, TwoWaysControllerAct.Dir> _touches = new Dictionary<int, TwoWaysControllerAct.Dir>();
		RectList _upBtns;
		RectList _downBtns;

		public InputManager(Platform platform) {
			_platform = platform;
			_upBtns = findRects("/Interface/UpBtn", "/Interface/UpBtnSub");
			_downBtns = findRects("/Interface/DownBtn", "/Interface/DownBtnSub");
		}

		public void update(uint seq) {
			if (!_needToCheckInput) return;
			_needToCheckInput = false;

			if (Input.GetKeyDown(KeyCode.Escape) && _androidBackFuncs.Count > 0) {
				_androidBackFuncs[_androidBackFuncs.Count - 1]();
			}
			checkTouches();
		}

		public void setNeedToCheckInput() {
			_needToCheckInput = true;
		}

		// The hero's input ends now, and touches already down are forgotten, so they act no more
		// even when they end; touches begun later act as usual.
		public void cancelAllInputUntilReset() {
			_touches.Clear();
			if (_platform.Hero != null) {
				_platform.Hero.cancelAllInput(true);
			}
		}

		public void pushAndroidBackFunc(VoidFunc func) {
			_androidBackFuncs.Add(func);
		}

		public void popAndroidBackFunc() {
			if (_androidBackFuncs.Count == 0) return;
			_androidBackFuncs.RemoveAt(_androidBackFuncs.Count - 1);
		}

		void checkTouches() {
			var hero = _platform.Hero;
			if (hero == null) return;

			for (int i = 0; i < Input.touchCount; i++) {
				Touch touch = Input.GetTouch(i);
				TwoWaysControllerAct.Dir dir;
				if (touch.phase == TouchPhase.Began) {
					if (!isTakingTouches()) continue;
					Vector3 point = UnityEngine.Camera.main.ScreenToWorldPoint(touch.position);
					if (_upBtns.containsPoint(point)) {
						dir = TwoWaysControllerAct.Dir.UP;
					}
					else if (_downBtns.containsPoint(point)) {
						dir = TwoWaysControllerAct.Dir.DOWN;
					}
					else {
						continue;
					}
					_touches[touch.fingerId] = dir;
					hero.jump(TwoWaysControllerAct.State.BEGIN, dir);
				}
				else if ((touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled)
					&& _touches.TryGetValue(touch.fingerId, out dir)) {
					_touches.Remove(touch.fingerId);
					hero.jump(TwoWaysControllerAct.State.END, dir);
				}
			}
		}

		bool isTakingTouches() {
			if (_platform.IsPaused) return false;
			return !(_platform is Stage) || _platform.StateController.CurrentState == Stage.State.RUN;
		}

		static RectList findRects(params string[] paths) {
			var rects = new RectList();
			foreach (var path in paths) {
				var rect = GameObject.Find(path).transform as RectTransform;
				if (rect != null) rects.Add(rect);
			}
			return rects;
		}
	}
}
