/*
 * Pause menu popup that opens when the platform raises the PAUSE popup incident, offering resume,
 * restart, exit and three option toggles. Each toggle is a pair of On/Off buttons, and only the
 * one that matches the stored player option is active. Clicking it saves the opposite value,
 * applies it and rebuilds that pair, so the display follows the saved state.
 */
using UnityEngine;
using logic;

namespace view {
public class PausePopup : PopupDialog {

public PausePopup(ViewParent viewParent, Platform platform) : base(viewParent, platform, "/Game/Pause", Platform.PopupIncident.PAUSE) {
	// The base constructor clears this flag through releaseGameObjects, so it must be set here
	// afterwards; it makes pausing also pause the view parent.
	_needViewPause = true;
}

override protected bool setup(int arg) {
	// A repeat show with arg 0 while the popup is already open returns false, and the base show
	// then closes the popup instead of refreshing it.
	if ((arg == 0) && _isActiveNow) {
		// 기본값이면 굳이 갱신할 필요가 없지.
		return false;
	}
	misc.ViewHelper.setupButton(_inside + "/Resume", resume);
	misc.ViewHelper.setupButton(_inside + "/Restart", restart);
	misc.ViewHelper.setupButton(_inside + "/Exit", exit);

	setupLeftHand();
	setupSound();
	setupMusic();
	return true;
}

void setupLeftHand() {
	GameObject btn;

	bool isLeftHand = (PlayerData.getOptionLeftHand() != 0);

	// The visible On button turns the option off, and the Off button turns it on.
	btn = misc.ViewHelper.setupButton(_inside + "/Left/On", leftOff);
	btn.SetActive(isLeftHand);
	btn = misc.ViewHelper.setupButton(_inside + "/Left/Off", leftOn);
	btn.SetActive(!isLeftHand);

	UnityEngine.UI.Text text = GameObject.Find(_inside + "/Left/Text").GetComponent<UnityEngine.UI.Text>();
	text.text = (isLeftHand ? Text.leftHandMode : Text.rightHandMode);
}

void setupSound() {
	GameObject btn;

	bool isSoundOn = (PlayerData.getOptionSound() == 1);

	btn = misc.ViewHelper.setupButton(_inside + "/Sound/On", soundOff);
	btn.SetActive(isSoundOn);
	btn = misc.ViewHelper.setupButton(_inside + "/Sound/Off", soundOn);
	btn.SetActive(!isSoundOn);
}

void setupMusic() {
	GameObject btn;

	bool isMusicOn = (PlayerData.getOptionMusic() == 1);

	btn = misc.ViewHelper.setupButton(_inside + "/Music/On", musicOff);
	btn.SetActive(isMusicOn);
	btn = misc.ViewHelper.setupButton(_inside + "/Music/Off", musicOn);
	btn.SetActive(!isMusicOn);
}

void playClickSound() {
	SoundManager.Instance().play(SoundManager.Instance().soundClick);
}

void resume() {
	// Ignores the click while the animator is not in its Idle state, so resume cannot fire
	// mid-animation.
	if ( !isIdle() ) {
		return;
	}
	close();
}

void restart() {
	playClickSound();
	ManagerScript.This.restartGame();
}

void exit() {
	playClickSound();
	ManagerScript.This.exitGame();
}

void leftOnOff(bool isLeftHand) {
	// Applies, saves, reports and clicks, then rebuilds the toggle from the value just saved.
	UI.setUpDownBtnPosition(isLeftHand);
	PlayerData.setOptionLeftHand(isLeftHand ? 1 : 0);
	AnalyticsManager.newDesignEventOptionIsLeft(isLeftHand);
	playClickSound();
	setupLeftHand();
}
void leftOn() { leftOnOff(true); }
void leftOff() { leftOnOff(false); }

void soundOnOff(bool sound) {
	PlayerData.setOptionSound(sound ? 1 : 0);
	SoundManager.Instance().setMute( !sound );
	AnalyticsManager.newDesignEventOptionSound(sound);
	playClickSound();
	setupSound();
}
void soundOn() { soundOnOff(true); }
void soundOff() { soundOnOff(false); }

void musicOnOff(bool music) {
	PlayerData.setOptionMusic(music ? 1 : 0);
	// Finds the BGM object by name on every change instead of caching it.
	BGMScript bgm = GameObject.Find("BGM").GetComponent<BGMScript>();
	bgm.setMute( !music );
	AnalyticsManager.newDesignEventOptionMusic(music);
	playClickSound();
	setupMusic();
}
void musicOn() { musicOnOff(true); }
void musicOff() { musicOnOff(false); }

}

} // end of namespace view
