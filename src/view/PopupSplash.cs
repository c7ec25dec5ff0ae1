/*
 * Same incident-driven show and close flow as PopupDialog, with setup, setCallback and setText
 * hooks. It only toggles the Animator's "show" bool and never pauses the platform, the view or the
 * UI controller.
 */
using UnityEngine;
using logic;

namespace view {
public class PopupSplash {

private Animator _animator;
protected ViewParent _viewParent;
protected logic.Platform _platform;

protected string _inside;

public PopupSplash(ViewParent viewParent, logic.Platform platform, string objectName, int popupIncident) {
	_viewParent = viewParent;
	_platform = platform;
	_animator = GameObject.Find(objectName).GetComponent<Animator>();
	_inside = objectName + "/Inside";

	releaseGameObjects();
	_platform.PopupController.pushFuncIncident(typeof(Platform.PopupIncident),
	                                                        popupIncident,
	                                                        show);
}

public void releaseGameObjects() {
	// Subclass cleanup runs before the animator is forced hidden.
	release();
	_animator.SetBool("show", false);
	_animator.SetTrigger("forceFinish");
}

public virtual void viewUpdate(float dt) {
}

protected void close() {
	_animator.SetBool("show", false);
}

protected void show(int arg, VoidFunc f, string addstr) {
	// A false result from either hook closes the splash instead of showing it.
	if (!setup(arg) || !setCallback(f)) {
		close();
		return;
	}
	setText(addstr);

	_animator.ResetTrigger("forceFinish");
	_animator.SetBool("show", true);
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

} // end of class

} // end of namespace view
