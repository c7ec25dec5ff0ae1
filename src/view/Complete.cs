/*
 * Runs the stage-complete screen. The constructor registers showComplete for the stage's COMPLETE
 * transition. showComplete fills stars, titles, the result and a hint, and raises the animator's
 * show flag. Each frame viewUpdate advances a small state machine while the stage stays in
 * COMPLETE and the animator is Idle. In order, it plays fireworks and credits coins, waits and
 * shows the heroes' reactions, waits again and grants any event reward, then waits for a screen
 * tap. end hides the screen, and transitToEnd moves the stage to END, or to RESTART for a failed
 * event stage.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using logic.level;
using logic;
using misc;
using Text = UnityEngine.UI.Text;
using Math = System.Math;

namespace view
{
	public class Complete
	{
		private List<misc.Tuple<GameObject, GameObject, Text>> _goalObjects;
		private Stage _stage;
		private Animator _animator;
		/// <summary>
		/// Step of the screen sequence: 0 celebrate, 1 hero reactions, 2 reward, 100 waiting for a
		/// tap.
		/// </summary>
		private int _state;
		private int _stateCount;
		private float _stateSec;
		/// <summary>
		/// Cached in static fields once and then reused by every instance; each constructor stops
		/// and hides them again.
		/// </summary>
		private static GameObject Firework = null;
		private static GameObject ReplayShareBtn;
		
		private int _stageCoins;
		private bool _missionComplete;
		/// <summary>
		/// Pairs UIController use and release so that one showing releases at most once.
		/// </summary>
		private bool _isActiveNow;
		private bool _screenTouched;
		
		private GameObject _coinTextObj;
		
		public Complete (Stage stage)
		{
			_stage = stage;
			_animator = GameObject.Find ("/Game/Complete").GetComponent<Animator> ();

			if(Complete.Firework == null)
			{
				Complete.Firework = GameObject.Find("/Game/Complete/FireworkBlue");
			}
			Complete.Firework.GetComponent<ParticleSystem>().Stop();
			Complete.Firework.SetActive(false);
			
			if(Complete.ReplayShareBtn == null)
			{
				Complete.ReplayShareBtn = GameObject.Find ("/Game/Complete/ReplayShareBtn");
			}
			Complete.ReplayShareBtn.SetActive(false);
			Button btn = Complete.ReplayShareBtn.GetComponent<Button> ();
			btn.onClick.RemoveAllListeners();
			btn.onClick.AddListener(shareRecording);

			// After this registration, showComplete runs on each transition into COMPLETE.
			_stage.StateController.pushFuncTransit (typeof(Stage.State), Stage.State.COMPLETE, showComplete);
			_state = 0;
		}

		public void releaseGameObjects()
		{
			// Releases only if showComplete took the UI, so calling this twice is harmless.
			if (_isActiveNow) {
				UIController.Instance ().release ();
			}
			_isActiveNow = false;

			Complete.Firework.GetComponent<ParticleSystem>().Stop();
			Complete.Firework.SetActive(false);
			
			// Forces the animator out of whatever state it is in by clearing show and firing both
			// exit triggers.
			_animator.SetBool ("show", false);
			_animator.SetTrigger ("forceFinish");
			_animator.SetTrigger ("exit");
		}
		
		private void end ()
		{
			if (_isActiveNow) {
				UIController.Instance ().release ();
			}
			_isActiveNow = false;

			Complete.Firework.GetComponent<ParticleSystem>().Stop();
			Complete.Firework.SetActive(false);

			// From Idle, clearing show starts the hide animation and viewUpdate finishes when the
			// animator reaches Finish. From Off the stage moves on at once; in any other animator
			// state nothing happens this call. viewUpdate keeps calling end while the tap flag is
			// still set.
			if (_animator.GetCurrentAnimatorStateInfo (0).IsName ("Idle")) {
				_animator.SetBool ("show", false);
			} else if (_animator.GetCurrentAnimatorStateInfo (0).IsName ("Off")) {
				transitToEnd ();
			}
		}

		private void transitToEnd()
		{
			PortalToGame.Stage pStage = PortalToGame.CurrentStage;
			// An event stage is a non-Default chapter while the current notice is of type
			// EVENT_STAGE. On such a stage grades 0 to 2 restart the stage and grade 3 ends it;
			// every other stage goes to END.
			if(pStage.chapter.gameType != PortalToGame.Chapter.GameType.Default
			   && Notice.CurrentNotice != null
			   && Notice.CurrentNotice.type == (int)Notice.NoticeType.EVENT_STAGE) {
				//event stage
				int grade = _stage.Game.Goal.getGrade();
				if(grade <= 2) {
					//not success
					_stage.StateController.transit (Stage.State.RESTART);
					return;
				}
			}
			_stage.StateController.transit (Stage.State.END);
		}
		
		private void shareRecording()
		{
			// Recording is stopped before the share dialog opens.
			EveryplayManager.stopRecording();
			EveryplayManager.showShare();
		}
		
		private void touchScreen ()
		{
			_screenTouched = true;
		}

		private void showComplete ()
		{
			if (!_isActiveNow) {
				UIController.Instance ().use ();
			}
			_isActiveNow = true;			

			// Resets the sequence so each entry into COMPLETE starts again from step 0.
			_state = 0;
			_stateSec = 0f;
			_missionComplete = true;

			// Clears exit triggers that releaseGameObjects may have left pending, so they don't
			// fire as soon as show is raised.
			_animator.ResetTrigger ("forceFinish");
			_animator.ResetTrigger ("exit");
			
			_animator.SetBool ("show", true);

			int grade = _stage.Game.Goal.getGrade();
			Image star1 = GameObject.Find ("/Game/Complete/StarFills/Star1").GetComponent<Image> ();
			Image star2 = GameObject.Find ("/Game/Complete/StarFills/Star2").GetComponent<Image> ();
			Image star3 = GameObject.Find ("/Game/Complete/StarFills/Star3").GetComponent<Image> ();
			// One star per grade point: grade 2 lights Star1 and Star2.
			star1.enabled = (grade > 0);
			star2.enabled = (grade > 1);
			star3.enabled = (grade > 2);

			setupDesc ();
			
			_screenTouched = false;
			Button btn = GameObject.Find("/Game/Complete/Back").GetComponent<Button>();
			btn.onClick.RemoveAllListeners();
			btn.onClick.AddListener(touchScreen);
			
			// The share button is visible only while a recording is running.
			Complete.ReplayShareBtn.SetActive(EveryplayManager.isRecording());
		}

		private void setupTitle()
		{
			PortalToGame.Stage pStage = PortalToGame.CurrentStage;
			
			Text worldTitle = GameObject.Find ("/Game/Complete/StageTitle/World").GetComponent<Text> ();
			Text stageTitle = GameObject.Find ("/Game/Complete/StageTitle/Stage").GetComponent<Text> ();
			Text eventTitle = GameObject.Find ("/Game/Complete/StageTitle/EventTitle").GetComponent<Text> ();
			
			// Event chapters show only the event title and blank the world and stage lines.
			if(pStage.chapter.gameType == PortalToGame.Chapter.GameType.Event) {
				//Event stage
				worldTitle.text = string.Empty;
				stageTitle.text = string.Empty;
				eventTitle.text = pStage.title;
			}else{
				worldTitle.text = pStage.chapter.title;
				stageTitle.text = pStage.title;
				eventTitle.text = string.Empty;
			}
		}

		private void setupDesc ()
		{
			setupTitle();
			
			PortalToGame.Stage pStage = PortalToGame.CurrentStage;
			StageConfig.Goal goal = _stage.Game.Goal.getGoal ();
			int grade = _stage.Game.Goal.getGrade();
			int logicCount = _stage.Game.Goal.getCurrentLogicCount();
			
			Text resultTxt = GameObject.Find ("/Game/Complete/CompleteInfo/Result").GetComponent<Text> ();

			Image completeTarget = GameObject.Find ("/Game/Complete/CompleteInfo/Target/Item").GetComponent<Image> ();
			Sprite sp = ViewHelper.getEntityIcon(pStage.type, pStage.targetName, true);
			if(sp != null) {
				// The icon is drawn at twice its sprite size; a null sprite keeps the previous
				// size.
				completeTarget.GetComponent<RectTransform>().sizeDelta = sp.rect.size * 2.0f;
			}
			completeTarget.sprite = sp;
	
			resultTxt.text = string.Empty;
			if (pStage.type == "time") {
				resultTxt.text = Helper.GetTimerTime (_stage.Game.getElapsedMS ());
			} else {
				// The last condition holds the top target: 7 of 10 reads "7/10" on coin stages and
				// "7 : 10" otherwise.
				int maxCount = goal.conditions [goal.conditions.Count - 1].count;
				string slash = (pStage.type == "coin") ? "/" : " : ";
				resultTxt.text = string.Format("{0}{1}{2}", logicCount, slash, maxCount);
			}

			Text coinTxt = GameObject.Find("/Game/Complete/CompleteInfo/Coin/Coins").GetComponent<Text>();
			coinTxt.text = _stage.Game.Coins.ToString();
			
			//Desc
			Text[] goals = new Text[3];
			goals [0] = GameObject.Find ("/Game/Complete/CompleteInfo/Bubble/Text").GetComponent<Text> ();
			Image bubble = GameObject.Find ("/Game/Complete/CompleteInfo/Bubble").GetComponent<Image> ();
			
			// Three or more stars leave nothing to reach, so the hint bubble is hidden.
			if (grade >= 3) {
				bubble.enabled = false;
				goals [0].text = string.Empty;
				return;
			}

			int nextGrade = grade + 1;
			bubble.enabled = true;
			if (pStage.type == "time") {
				int elapsed = _stage.Game.getElapsedMS();
				// conditions[grade] is the target for the next star. With a 60000 limit, a
				// condition of 20000 and 41234 elapsed, timeLimit is 40000 and remain is 1234,
				// which formats as 12 and 34.
				int timeLimit = _stage.Game.timeLimitMS - goal.conditions [grade].count;
				int remain = elapsed - timeLimit;
				goals [0].text = string.Format (logic.Text.completeLackTimeDesc, nextGrade, remain/100, remain%100);
			} else {
				// With grade 1, a next target of 20 and 15 done, the hint asks for 5 more to reach
				// grade 2.
				int remainCount = goal.conditions[grade].count - logicCount;
				goals [0].text = string.Format (logic.Text.completeLackDesc, nextGrade, remainCount);
			}
		}
		
		private void showHeroesFeeling ()
		{
			PortalToGame.Stage pStage = PortalToGame.CurrentStage;
			StageConfig.Goal goal = _stage.Game.Goal.getGoal ();
			int grade = _stage.Game.Goal.getGrade();
			
			BaseHero.ActState myHeroState = BaseHero.ActState.WIN;
			BaseHero.ActState otherHeroState = BaseHero.ActState.WIN;
			OtherHero.ResultChat otherHeroChatState = OtherHero.ResultChat.win;
			// Grades 0 and 1 give the same reactions.
			if (grade == 0) {
				myHeroState = BaseHero.ActState.CRY;
				otherHeroState = BaseHero.ActState.LAUGH;
				otherHeroChatState = OtherHero.ResultChat.win;
			} else if (grade == 1) {
				myHeroState = BaseHero.ActState.CRY;
				otherHeroState = BaseHero.ActState.LAUGH;
				otherHeroChatState = OtherHero.ResultChat.win;
			} else if (grade == 2) {
				if (pStage.type == "coin") {
					myHeroState = BaseHero.ActState.WIN;
				} else {
					myHeroState = BaseHero.ActState.CRY;
				}
				otherHeroState = BaseHero.ActState.LAUGH;
				otherHeroChatState = OtherHero.ResultChat.win;
			} else if (grade >= 3) {
				if (pStage.type == "coin") {
					myHeroState = BaseHero.ActState.WIN;
				} else {
					myHeroState = BaseHero.ActState.LAUGH;
				}

				int logicCount;
				// Time stages compare the raw current count; other stages compare the logic count.
				if (pStage.type == "time") {
					logicCount = _stage.Game.Goal.getCurrentCount();
				} else {
					logicCount = _stage.Game.Goal.getCurrentLogicCount();
				}
				// Beating the top target makes the other hero cry and lose; matching it or less
				// gives a draw.
				if (logicCount > goal.conditions[goal.conditions.Count - 1].count) {
					otherHeroState = BaseHero.ActState.CRY;
					otherHeroChatState = OtherHero.ResultChat.lose;
				} else {
					otherHeroState = BaseHero.ActState.WIN;
					otherHeroChatState = OtherHero.ResultChat.draw;
				}
			}
			
			_stage.Hero.showFeeling (myHeroState);
			// Stage types without a matching other hero skip its reaction.
			OtherHero hero = _stage.OtherHeroManager.getHero (pStage.type);
			if (hero != null) {
				hero.showFeeling (otherHeroState);
				hero.showResultChat (otherHeroChatState);
			}
		}
		
		public void viewUpdate (float dt)
		{
			if (_animator == null) {
				return;
			}
			if (_stage.StateController.CurrentState != Stage.State.COMPLETE) {
				return;
			}

			// Checked before the steps on every frame, so reaching the Finish animation always
			// fires exit and moves the stage on.
			if (_animator.GetCurrentAnimatorStateInfo (0).IsName ("Finish")) {
				_animator.SetTrigger ("exit");
				transitToEnd();
			}

			if (_state == 0) {
				if (_animator.GetCurrentAnimatorStateInfo (0).IsName ("Idle")) {
					SoundManager.Instance ().play (SoundManager.Instance ().soundUIComplete);
					Firework.SetActive(true);
					Firework.GetComponent<ParticleSystem>().Play();

					// Stage coins are credited only once, on the move from step 0 to step 1.
					_stage.addVillageCoins(_stage.Game.Coins, Platform.AddCoinsChannel.BYPLAY);
					
					_state = 1;
					_stateSec = 0f;
				}
			}

			if (_state == 1) {
				if (_animator.GetCurrentAnimatorStateInfo (0).IsName ("Idle")) {
					_stateSec += dt;
					// The early return also skips the later steps for this frame.
					if (_stateSec < 1.5f) {
						return;
					}

					showHeroesFeeling ();
					_state = 2;
					_stateSec = 0f;
				}
			}

			if (_state == 2) {
				if (_animator.GetCurrentAnimatorStateInfo (0).IsName ("Idle")) {
					_stateSec += dt;

					int grade = _stage.Game.Goal.getGrade();
					// The wait grows with the grade: 0.5 s, 1.0 s, 1.5 s, or 2.0 s for grade 3 and
					// above.
					if(grade == 0) {
						if (_stateSec < 0.5f) {
							return;
						}
					}else if(grade == 1) {
						if(_stateSec < 1.0f) {
							return;
						}
					}else if(grade == 2) {
						if(_stateSec < 1.5f) {
							return;
						}
					}else{
						if (_stateSec < 2.0f) {
							return;
						}
					}
					giveEventStageReward();

					// Taps made during the earlier steps are discarded so they can't close the
					// screen.
					_screenTouched = false;
					_state = 100;
					
					_stateCount = 0;
					_stateSec = 0.0f;
					return;
				}
			}

			if (_state == 100) {
				_stateSec += dt;
				// A short 0.25 s delay before taps count; the timer keeps running, so the check
				// passes on every later frame.
				if(_stateSec < 0.25f) {
					return;
				}

				if (_screenTouched) {
					end ();
				}
			}
		}

		private void giveEventStageReward()
		{
			int grade = _stage.Game.Goal.getGrade();
			// Rewards are given only for three stars, and only on an event stage as defined in
			// transitToEnd.
			if(grade <= 2) {
				return;
			}

			PortalToGame.Stage pStage = PortalToGame.CurrentStage;
			if(pStage.chapter.gameType != PortalToGame.Chapter.GameType.Default
			   && Notice.CurrentNotice != null
			   && Notice.CurrentNotice.type == (int)Notice.NoticeType.EVENT_STAGE) {
				long timestamp = Notice.CurrentNotice.timestamp;
				// Marks the notice confirmed both in local player data and on the server.
				PlayerData.setNoticeValue(timestamp, "isConfirmed", 1);
				Networks.Instance().confirmNotice(timestamp);

				string rewardItem = Notice.CurrentNotice.rewardItem;
				int reward = Notice.CurrentNotice.rewardCount;
				int limit = Notice.CurrentNotice.limit;
				// The shown count is capped at the limit: confCount 4 with limit 5 gives 5, and
				// confCount 5 also gives 5.
				int confirm = Math.Min(Notice.CurrentNotice.confCount + 1, limit);
				string desc = string.Format(logic.Text.eventStageSuccess, limit.ToString("N0"), confirm.ToString("N0"));
				// Only coin and diamond rewards credit anything; any other item still shows the
				// success popup without the reward line.
				switch(rewardItem) {
				case "coin":
					_stage.addVillageCoins(reward, Platform.AddCoinsChannel.BYNOTICEREWARD);
					desc += "\n" + string.Format(logic.Text.coin, reward.ToString("N0"));
					break;
				case "diamond":
					_stage.addDiamonds(reward, Platform.AddDiamondsChannel.BYNOTICEREWARD, 0, string.Empty);
					desc += "\n" + string.Format(logic.Text.diamond, reward.ToString("N0"));
					break;
				}
				_stage.PopupController.callIncidentFuncs(Platform.PopupIncident.CONFIRM, (int)ConfirmPopup.Type.GOOD, null, desc);
			}
		}
	}
}
