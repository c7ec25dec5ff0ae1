/*
 * A popup that lets the player pick one of four heroes with two clicks and a yes/no prompt. setup
 * binds each hero's button and text-back button to ask. ask plays a click and a voice, drives the
 * animator's "select" integer and "changed" trigger, and rebinds the clicked hero to askConfirm.
 * askConfirm opens a YESNO popup whose callback runs pick, which stores the hero, reports it to
 * analytics and leaves the popup through reloadVillage. _selected blocks later asks, and _isOn
 * limits cloud scrolling to the time between setup and release.
 */
using logic;
using misc;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using BaseHeroType = logic.BaseHero.HeroType;
using Text = UnityEngine.UI.Text;

namespace view
{
	public class SelectHeroPopup : PopupDialog
	{
		const float Width = 12.8f;
		ViewHelper.ParallaxBGLayer _clouds = new ViewHelper.ParallaxBGLayer();
		SelectStage _selectStage;

		Animator _anim;

		class Hero
		{
			public Text text;
			public Button btn;
			public Button textBackBtn;
		}
		Hero[] _heroes;
		bool _selected;
		bool _isOn;
		AudioSource _currentPlayingVoice;

		public SelectHeroPopup (ViewParent viewParent, Platform platform)
			: base (viewParent, platform, "/Game/SelectHero", Platform.PopupIncident.SELECT_HERO)
		{
			_selectStage = _platform as SelectStage;
			_anim = GameObject.Find (_inside).GetComponent<Animator> ();
			// Five slots, but only indices 1 to 4 are filled, so heroType is used directly as the
			// index. Index 0 keeps null fields and must never reach setAsk or setAskConfirm.
			_heroes = new Hero[5];
			for (int i = 0; i < _heroes.Length; ++i) {
				_heroes [i] = new Hero ();
			}
			assignEach (1, "/Ddotty");
			assignEach (2, "/SG");
			assignEach (3, "/TK");
			assignEach (4, "/PH");
			_isOn = false;
		}

		public override void viewUpdate (float dt)
		{
			if (_isOn) {
				_clouds.update (dt);
			}
		}

		protected override bool setup (int arg)
		{
			_clouds.reset (GameObject.Find ("/Game/SelectHero/Inside/BgClouds").GetComponent<Transform> (), Width, 0f, 1.2f);
			_selected = false;
			_currentPlayingVoice = null;
			// Rebinding all four on each opening restores hero names and first-click behaviour,
			// clearing any confirm state left from an earlier opening.
			setAsk (1);
			setAsk (2);
			setAsk (3);
			setAsk (4);
			_isOn = true;
			return true;
		}

		protected override void release ()
		{
			_isOn = false;
			if (_anim == null) {
				return;
			}
		}

		void assignEach (int heroType, string path)
		{
			_heroes [heroType].text = GameObject.Find (_inside + path + "/Text").GetComponent<Text> ();
			_heroes [heroType].btn = GameObject.Find (_inside + path).GetComponent<Button> ();
			_heroes [heroType].textBackBtn = GameObject.Find (_inside + path + "/TextBack").GetComponent<Button> ();
		}

		void setAsk (int heroType)
		{
			// setAsk and setAskConfirm run again on every click, so listeners are cleared first to
			// keep one handler per button. Without this, a click would fire several times.
			_heroes [heroType].btn.onClick.RemoveAllListeners ();
			_heroes [heroType].btn.onClick.AddListener (delegate() {
				ask (heroType);
			});

			_heroes [heroType].textBackBtn.onClick.RemoveAllListeners ();
			_heroes [heroType].textBackBtn.onClick.AddListener (delegate() {
				ask (heroType);
			});


			_heroes [heroType].text.text = logic.Text.heroNames [heroType];
			
		}

		void setAskConfirm (int heroType)
		{
			_heroes [heroType].btn.onClick.RemoveAllListeners ();
			_heroes [heroType].btn.onClick.AddListener (delegate() {
				askConfirm (heroType);
			});

			_heroes [heroType].textBackBtn.onClick.RemoveAllListeners ();
			_heroes [heroType].textBackBtn.onClick.AddListener (delegate() {
				askConfirm (heroType);
			});


			_heroes [heroType].text.text = logic.Text.decide;
			
		}

		void ask (int heroType)
		{
			if (_selected) {
				return;
			}

			SoundManager.Instance ().play (SoundManager.Instance ().soundClick);

			_anim.SetInteger ("select", heroType);
			_anim.SetTrigger ("changed");
			playVoice (heroType);

			// Every hero is reset before the clicked one is switched to confirm, so only one hero
			// shows the decide text. For example, clicking 2 and then 3 puts 2 back to its name.
			for (int i = 1; i < 5; ++i) {
				setAsk (i);
			}

			setAskConfirm (heroType);
		}

		void askConfirm (int heroType)
		{
			SoundManager.Instance ().play (SoundManager.Instance ().soundClick);
			SoundManager.Instance ().play (SoundManager.Instance ().soundUIReady);
			// pick is reached only through this callback. The second callback is null.
			_platform.PopupController.callIncidentFuncs (Platform.PopupIncident.YESNO, heroType + 2, delegate() {
				pick (heroType);
			}, null);
		}

		void pick (int heroType)
		{
			SoundManager.Instance ().play (SoundManager.Instance ().soundClickFreeDiamond);

			PlayerData.setHero (heroType);
			AnalyticsManager.setHeroType ((BaseHeroType)heroType);
			reloadVillage ();
		}

		void playVoice (int heroType)
		{
			// Stopping the previous clip keeps voices from overlapping when the player switches
			// quickly.
			if (_currentPlayingVoice != null) {
				_currentPlayingVoice.Stop ();
			}

			// Heroes 1 and 2 use soundHello entries 0 and 1, while heroes 3 and 4 share the same
			// shout clip.
			if (heroType == 1) {
				_currentPlayingVoice = SoundManager.Instance ().play (SoundManager.Instance ().soundHello [0]);
			} else if (heroType == 2) {
				_currentPlayingVoice = SoundManager.Instance ().play (SoundManager.Instance ().soundHello [1]);
			} else if (heroType == 3) {
				_currentPlayingVoice = SoundManager.Instance ().play (SoundManager.Instance ().soundShoutAppear);
			} else if (heroType == 4) {
				_currentPlayingVoice = SoundManager.Instance ().play (SoundManager.Instance ().soundShoutAppear);
			}
		}

		void reloadVillage ()
		{
			// Setting "select" to 0 and firing the trigger clears the highlighted hero. _selected
			// then makes ask ignore further clicks.
			_anim.SetInteger ("select", 0);
			_anim.SetTrigger ("changed");
			_selected = true;

			PortalToGame.Stage firstStage = _selectStage.PortalToGame.getChapter (0).stages [0];
			// When the first stage of chapter 0 has dist equal to Game.maxDistValue, the stage is
			// reloaded. Otherwise play goes straight to that stage.
			if (firstStage.dist == Game.maxDistValue) {
				SoundManager.Instance ().play (SoundManager.Instance ().soundPortalGateClick);
				_selectStage.StateController.transit (SelectStage.State.RELOAD);
			} else {
				_selectStage.PortalToGame.selectChapter (0);
				_selectStage.PortalToGame.goToStage (0);
			}
		}



	}
}
