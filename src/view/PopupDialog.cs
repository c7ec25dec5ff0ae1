/*
 * Base popup that registers its show method with the platform's popup controller for one incident
 * and drives an Animator through a "show" bool. Showing runs the subclass hooks setup, setCallback
 * and setText, then pauses the platform and claims the UI controller, and also pauses the view
 * parent when asked; close and releaseGameObjects undo this. The _isActiveNow flag keeps pause and
 * resume paired, so repeated calls never pause or release twice.
 */
using UnityEngine;
using logic;

namespace view {
public class PopupDialog {

private Animator _animator;
protected bool _isActiveNow;
private ViewParent _viewParent;
protected bool _needViewPause;
protected Platform _platform;

protected string _inside;

public PopupDialog(ViewParent viewParent, logic.Platform platform, string objectName, int popupIncident) {
	_viewParent = viewParent;
	_platform = platform;
	_animator = GameObject.Find(objectName).GetComponent<Animator>();
	_inside = objectName + "/Inside";

	// Forces the popup into its hidden state with forceFinish so it starts closed.
	releaseGameObjects();
	_platform.PopupController.pushFuncIncident(typeof(Platform.PopupIncident),
	                                                        popupIncident,
	                                                        show);
}

public void releaseGameObjects() {
	resume();
	_needViewPause = false;
	release();
	_animator.SetBool("show", false);
	_animator.SetTrigger("forceFinish");
}

public virtual void viewUpdate(float dt) {
}

protected void close() {
	resume();
	_animator.SetBool("show", false);
}

protected void closeWS() {
	SoundManager.Instance().play(SoundManager.Instance().soundClick);
	close();
}

protected void show(int arg, VoidFunc f, string addstr) {
	// If either hook refuses, the popup is closed, which also resumes the game if it had been
	// paused.
	if (!setup(arg) || !setCallback(f)) {
		close();
		return;
	}
	setText(addstr);

	// Clears any forceFinish left from an earlier release so it does not cut the show animation
	// short.
	_animator.ResetTrigger("forceFinish");
	_animator.SetBool("show", true);
	pause();
}

virtual protected void release() {
}

virtual protected bool setup(int arg) {
	return true;
}

virtual protected bool setCallback(VoidFunc f) {
	return true;
}

virtual protected void setText(string str) {
}

protected bool isIdle() {
	return _animator.GetCurrentAnimatorStateInfo(0).IsName("Idle");
}

private void resume() {
	if (_isActiveNow) {
		UIController.Instance().release();

		_platform.resume();
		if (_needViewPause) {
			_viewParent.resume();
		}
	}
	_isActiveNow = false;
}

private void pause() {
	if (!_isActiveNow) {
		UIController.Instance().use();

		_platform.pause();
		if (_needViewPause) {
			_viewParent.pause();
		}
	}
	_isActiveNow = true;
}

} // end of class

} // end of namespace view
