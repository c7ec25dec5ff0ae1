/*
 * Keeps the stage and focus logs in static fields that AnalyticsManager reads back through the
 * getters, and folds time and counts into PlayerPrefs totals through addPref. launchApp starts the
 * first focus period, endFocus closes a period into the focus log and the totals, and
 * sendAndResetFocus ships and clears the focus log. startStage or restartStage opens the stage
 * log, endStage adds each attempt's outcome, and sendAndResetStage ships and clears it. Spending
 * and earning go to the stage log only while a stage is open, but the focus-log counters grow
 * either way.
 */
using UnityEngine;

namespace logic {
// Log data for analytics. The stage log covers one stay in a stage (start to leaving it) and is sent by
// sendAndResetStage; the focus log covers one stay in the foreground and is sent by sendAndResetFocus,
// whose time is also reported to the server until it acknowledges. App totals persist in PlayerPrefs.
public static class AnalyticsData {
	public enum EndStageType { retry, exit, die, clear0, clear1, clear2, clear3 }

	public class StageLogData {
		public string chapterID;
		public string stageID;
		public int fullIndex;
		public int usedHeartCount;
		public int consumeCoins;
		public int consumeDias;
		public int earnCoins;
		public int dieCount;
		public int successCount;
		public int failCount;
		public int sumDist;
		public int sumSuccessScore;
		public int sumFailScore;
	}

	public class FocusLogData {
		public int time;
		public int totalStageStartCount;
		public int watchAdsCount;
		public int heartsBoughtByDias;
		public int coinsBoughtByDias;
		public int diasBoughtByCoins;
		public int itemsBoughtByCoins;
		public int heartsBoughtByAd;
		public int diasBoughtByAd;
		public int diasBoughtByCash;
		public int diasEarnedByReward;
	}

	public class AppItselfLogData {
		public string maxStageFullIndex;
		public int totalLaunchCount;
		public int totalStageCount;
		public int totalFocusTime;
	}

	const string KEY_LAUNCH = "Analytics.launchCount";
	const string KEY_STAGE = "Analytics.stageCount";
	const string KEY_FOCUS = "Analytics.focusTime";
	const string KEY_MAXSTAGE = "Analytics.maxStageFullIndex";
	const string KEY_REMAINED_FOCUS = "Analytics.remainedFocusTime";
	const string KEY_CLEARED = "Analytics.cleared.";

	static StageLogData _stage = new StageLogData();
	static FocusLogData _focus = new FocusLogData();
	static bool _isInStage = false;
	/// <summary>
	/// A value of -1 means no focus period is being timed, so endFocus ignores a second call that
	/// has no startFocus before it.
	/// </summary>
	static float _focusStartTime = -1f;
	/// <summary>
	/// Seconds handed to SendFocusDataRemained that the server has not yet acknowledged; 0 means
	/// nothing is in flight.
	/// </summary>
	static int _sendingFocusTime = 0;

	public static StageLogData getStageLogData() { return _stage; }

	public static FocusLogData getFocusLogData() { return _focus; }

	public static AppItselfLogData getAppItselfLogData() {
		AppItselfLogData data = new AppItselfLogData();
		data.maxStageFullIndex = PlayerPrefs.GetString(KEY_MAXSTAGE, "");
		data.totalLaunchCount = PlayerPrefs.GetInt(KEY_LAUNCH, 0);
		data.totalStageCount = PlayerPrefs.GetInt(KEY_STAGE, 0);
		data.totalFocusTime = PlayerPrefs.GetInt(KEY_FOCUS, 0);
		return data;
	}

	////////////////////////////////////////////////
	// app and focus

	public static void launchApp() {
		int count = PlayerPrefs.GetInt(KEY_LAUNCH, 0);
		PlayerPrefs.SetInt(KEY_LAUNCH, count + 1);
		PlayerPrefs.Save();
		// count is the value before the increment, so the new-user event fires only on the first
		// launch recorded in PlayerPrefs.
		if(count == 0) {
			AnalyticsManager.newResourceEventNewUser(Common.InitialPlayHearts, Common.InitialDiamonds);
		}
		// Starting a launch forgets any earlier in-flight send, so the next sendAndResetFocus
		// sends the whole stored remainder.
		_sendingFocusTime = 0;
		startFocus();
	}

	public static void startFocus() {
		_focusStartTime = Time.realtimeSinceStartup;
	}

	public static void endFocus() {
		if(_focusStartTime < 0f) {
			return;
		}
		// The cast drops the fraction, so 12.9 seconds adds 12, and the lost part is never carried
		// over.
		int sec = (int)(Time.realtimeSinceStartup - _focusStartTime);
		_focusStartTime = -1f;
		_focus.time += sec;
		addPref(KEY_FOCUS, sec);
		addPref(KEY_REMAINED_FOCUS, sec);
	}

	// Coming back to the foreground in a stage counts as starting it again in the new focus log.
	public static void refocusStage() {
		if(_isInStage) {
			_focus.totalStageStartCount++;
		}
	}

	public static void sendAndResetFocus() {
		AnalyticsManager.SendFocusData();
		_focus = new FocusLogData();
		// Time still on its way to the server is not sent again; what is not acknowledged stays remained.
		if(_sendingFocusTime > 0) {
			return;
		}
		_sendingFocusTime = PlayerPrefs.GetInt(KEY_REMAINED_FOCUS, 0);
		AnalyticsManager.SendFocusDataRemained(_sendingFocusTime);
	}

	// The server took the focus time sent last.
	public static void refreshFocusTime() {
		// Only the sent amount is removed, so seconds that endFocus adds during the send are kept:
		// with 50 remained and 50 sent, 20 more added gives 70 - 50 = 20 left.
		int remained = PlayerPrefs.GetInt(KEY_REMAINED_FOCUS, 0) - _sendingFocusTime;
		_sendingFocusTime = 0;
		PlayerPrefs.SetInt(KEY_REMAINED_FOCUS, System.Math.Max(0, remained));
		PlayerPrefs.Save();
	}

	////////////////////////////////////////////////
	// stage

	public static void startStage(PortalToGame.Stage stage) {
		// Starting the same stage again keeps adding to the open log; a different stage sends the
		// old log first.
		if(_isInStage && (_stage.chapterID != stage.chapter.id || _stage.stageID != stage.id)) {
			sendAndResetStage();
		}
		_isInStage = true;
		_stage.chapterID = stage.chapter.id;
		_stage.stageID = stage.id;
		// Example: chapter index 1 and stage index 4 give 2 * 100 + 5 = 205, so the ordering holds
		// while a chapter has fewer than 100 stages.
		_stage.fullIndex = (stage.chapter.index + 1) * 100 + stage.index + 1;
		if(stage.chapter.gameType != PortalToGame.Chapter.GameType.Event) {
			int max;
			// An empty or unparsable stored value fails TryParse, so the first non-event stage is
			// stored; the Save inside countStageStart's addPref writes it out.
			if(!int.TryParse(PlayerPrefs.GetString(KEY_MAXSTAGE, ""), out max) || _stage.fullIndex > max) {
				PlayerPrefs.SetString(KEY_MAXSTAGE, _stage.fullIndex.ToString());
			}
		}
		countStageStart(stage);
	}

	public static void restartStage(PortalToGame.Stage stage) {
		// Restarting when no stage is open falls back to a full start.
		if(!_isInStage) {
			startStage(stage);
			return;
		}
		countStageStart(stage);
	}

	static void countStageStart(PortalToGame.Stage stage) {
		_focus.totalStageStartCount++;
		addPref(KEY_STAGE, 1);
		AnalyticsManager.newProgressionEventStageStart(stage.chapter.id, stage.id);
	}

	public static void endStage(PortalToGame.Stage stage, EndStageType type, int normDist, int dist, int goalCount) {
		// Every ending adds normDist, while only a death reports the raw dist.
		_stage.sumDist += normDist;
		// This depends on the enum order, with clear0 to clear3 last; grade is 0 to 3, so clear2
		// gives 2.
		if(type >= EndStageType.clear0) {
			int grade = type - EndStageType.clear0;
			_stage.successCount++;
			_stage.sumSuccessScore += goalCount;
			AnalyticsManager.newProgressionEventStageComplete(stage.chapter.id, stage.id, goalCount);
			// Each chapter and stage pair gets its own flag, so the first-grade event is sent once
			// per stage on this device.
			string key = KEY_CLEARED + stage.chapter.id + "." + stage.id;
			if(PlayerPrefs.GetInt(key, 0) == 0) {
				PlayerPrefs.SetInt(key, 1);
				PlayerPrefs.Save();
				AnalyticsManager.newDesignEventStageFirstGrade(stage.chapter.id, stage.id, grade);
			}
			return;
		}
		// Retry, exit and die all count as failures, and only die also counts a death.
		_stage.failCount++;
		_stage.sumFailScore += goalCount;
		AnalyticsManager.newProgressionEventStageFail(stage.chapter.id, stage.id, goalCount);
		if(type == EndStageType.die) {
			_stage.dieCount++;
			AnalyticsManager.newDesignEventStageDieDist(stage.chapter.id, stage.id, dist);
		}
	}

	public static void sendAndResetStage() {
		if(_isInStage) {
			AnalyticsManager.SendStageData();
		}
		// With no open stage, nothing is sent and only the log is cleared.
		_isInStage = false;
		_stage = new StageLogData();
	}

	public static void useHeartInStage() {
		_stage.usedHeartCount++;
		// This counts into the stage log even when no stage is open.
		AnalyticsManager.newResourceEventUseHeart(_stage.chapterID, _stage.stageID);
	}

	////////////////////////////////////////////////
	// currencies

	public static void consumeCoins(int coins, int dias, int items) {
		// Coins spent count toward the stage only inside a stage, while what they bought counts
		// toward the focus log at all times.
		if(_isInStage) {
			_stage.consumeCoins += coins;
		}
		_focus.diasBoughtByCoins += dias;
		_focus.itemsBoughtByCoins += items;
	}

	public static void consumeDias(int dias, int hearts, int coins) {
		if(_isInStage) {
			_stage.consumeDias += dias;
		}
		_focus.heartsBoughtByDias += hearts;
		_focus.coinsBoughtByDias += coins;
	}

	public static void earnCoins(int coins) {
		if(_isInStage) {
			_stage.earnCoins += coins;
		}
	}

	public static void earnDiasByReward(int dias) {
		_focus.diasEarnedByReward += dias;
	}

	public static void watchAd(int hearts, int dias) {
		_focus.watchAdsCount++;
		_focus.heartsBoughtByAd += hearts;
		_focus.diasBoughtByAd += dias;
	}

	public static void payCash(int dias) {
		_focus.diasBoughtByCash += dias;
	}

	static void addPref(string key, int value) {
		// Reads, adds and saves on every call, so each focus end or stage start writes PlayerPrefs
		// to disk.
		PlayerPrefs.SetInt(key, PlayerPrefs.GetInt(key, 0) + value);
		PlayerPrefs.Save();
	}
}
}
