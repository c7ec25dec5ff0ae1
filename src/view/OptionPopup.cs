/*
 * Shows the options popup with Google sign-out, left-hand mode, sound and music settings. Each
 * setting is a pair of On and Off buttons, and only the one matching the stored value is active.
 * Its handler stores the new value, applies it, logs an analytics event, plays a click and reruns
 * the matching setup to swap the visible button. Opening pushes a back-button handler that closing
 * pops.
 */
using logic;
using UnityEngine;
using UnityEngine.UI;
using Text = UnityEngine.UI.Text;

namespace view
{
    public class OptionPopup : PopupDialog {
        public OptionPopup(ViewParent viewParent, Platform platform) : base(viewParent, platform, "/Game/Option", Platform.PopupIncident.OPTION) {
            _needViewPause = true;
        }

        protected override bool setup(int arg) {
            // With arg 0, a second open while already showing is refused, so the back handler is
            // not pushed twice; other arg values rebuild the popup even while it is showing.
            if (arg == 0 && _isActiveNow)
                return false;

            misc.ViewHelper.setupButton(_inside + "/Close", closeAndResetAndroidBack);
            misc.ViewHelper.setupButton(_inside + "/Secret", secret);

            setupGoogle();
            setupLeftHand();
            setupSound();
            setupMusic();

            _platform.InputManager.pushAndroidBackFunc(closeAndResetAndroidBack);
            return true;
        }

        private void closeAndResetAndroidBack() {
            closeWS();
            _platform.InputManager.popAndroidBackFunc();
        }

        private void secret() {
            // Sets three Settings flags and turns the button red to show they are on; nothing in
            // this class clears them.
            Settings.unlockAll = true;
            Settings.changeHero = true;
            Settings.infiniteRefillHearts = true;

            Image image = GameObject.Find(_inside + "/Secret").GetComponent<Image>();
            image.color = Color.red;
        }

        private void setupGoogle() {
            GameObject btn;

            bool isAuthenticated = PlatformManager.isAuthenticated();
            // Only the On button, shown while authenticated, gets a sign-out handler; signing out
            // rebuilds the pair.
            btn = misc.ViewHelper.setupButton(_inside + "/Google/On", logout); btn.SetActive(isAuthenticated);
            btn = misc.ViewHelper.setupButton(_inside + "/Google/Off", null); btn.SetActive(!isAuthenticated);

        }

        private void setupLeftHand() {
            GameObject btn;

            // Any nonzero stored value counts as left-handed. The popup's inside panel is narrowed
            // to 320 in left-hand mode and is 348 otherwise.
            bool isLeftHand = PlayerData.getOptionLeftHand() == 0 ? false : true;
            btn = misc.ViewHelper.setupButton(_inside + "/Left/On", leftOff); btn.SetActive(isLeftHand);
            btn = misc.ViewHelper.setupButton(_inside + "/Left/Off", leftOn); btn.SetActive(!isLeftHand);
            Text text = GameObject.Find(_inside + "/Left/Text").GetComponent<Text>();
            text.text = isLeftHand ? logic.Text.leftHandMode : logic.Text.rightHandMode;
            RectTransform inside = GameObject.Find(_inside).GetComponent<RectTransform>();
            inside.sizeDelta = new Vector2( (isLeftHand ? 320f : 348f), inside.sizeDelta.y);
        }

        private void setupSound() {
            GameObject btn;

            // Sound counts as on only when the stored value is exactly 1; the same rule applies to
            // music below.
            bool sound = PlayerData.getOptionSound() == 1;
            btn = misc.ViewHelper.setupButton(_inside + "/Sound/On", soundOff); btn.SetActive(sound);
            btn = misc.ViewHelper.setupButton(_inside + "/Sound/Off", soundOn); btn.SetActive(!sound);
        }

        private void setupMusic() {
            GameObject btn;

            bool music = PlayerData.getOptionMusic() == 1;
            btn = misc.ViewHelper.setupButton(_inside + "/Music/On", musicOff); btn.SetActive(music);
            btn = misc.ViewHelper.setupButton(_inside + "/Music/Off", musicOn); btn.SetActive(!music);
        }

        private void playClickSound() {
            SoundManager.Instance().play(SoundManager.Instance().soundClick);
        }

        private void logout() {
            playClickSound();
            PlatformManager.logout();
            setupGoogle();
        }

        private void leftOnOff(bool isLeftHand) {
            // Moves the on-screen up and down buttons before storing the choice, then rebuilds the
            // pair so that the buttons and the label swap.
            UI.setUpDownBtnPosition(isLeftHand);
            PlayerData.setOptionLeftHand(isLeftHand ? 1 : 0);

            AnalyticsManager.newDesignEventOptionIsLeft(isLeftHand);
            playClickSound();
            setupLeftHand();
        }

        private void leftOn() {
            leftOnOff(true);
        }

        private void leftOff() {
            leftOnOff(false);
        }

        private void soundOnOff(bool sound) {
            PlayerData.setOptionSound(sound ? 1 : 0);
            // Mute is the inverse of the sound flag.
            SoundManager.Instance().setMute(!sound);

            AnalyticsManager.newDesignEventOptionSound(sound);
            playClickSound();
            setupSound();
        }

        private void soundOn() {
            soundOnOff(true);
        }

        private void soundOff() {
            soundOnOff(false);
        }

        private void musicOnOff(bool music) {
            PlayerData.setOptionMusic(music ? 1 : 0);
            // Finds the BGM object by name on each change, so it must be in the scene when music
            // is switched.
            BGMScript bgm = GameObject.Find("BGM").GetComponent<BGMScript>();
            bgm.setMute(!music);
            
            AnalyticsManager.newDesignEventOptionMusic(music);
            playClickSound();
            setupMusic();
        }

        private void musicOn() {
            musicOnOff(true);
        }

        private void musicOff() {
            musicOnOff(false);
        }
    }
}
