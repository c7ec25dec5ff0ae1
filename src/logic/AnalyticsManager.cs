/*
 * Forwards gameplay, economy and settings events to two analytics back ends: Unity Analytics
 * custom events and transactions, and the GameAnalytics SDK's business, resource, progression and
 * design events. Every member is static and keeps no state of its own. Each call reports its
 * arguments, or a snapshot read from AnalyticsData, at once. Trades of one currency for another
 * log a Source (gain) and a Sink (spend) under the same event id and item id. Many ids are built
 * by concatenating chapter and stage ids.
 */
using System.Collections.Generic;
using Analytics = UnityEngine.Analytics.Analytics;
using AnalyticsResult = UnityEngine.Analytics.AnalyticsResult;
using Debug = UnityEngine.Debug;
using GameAnalytics = GameAnalyticsSDK.GameAnalytics;
using GAResourceFlowType = GameAnalyticsSDK.GAResourceFlowType;
using GAProgressionStatus = GameAnalyticsSDK.GAProgressionStatus;

namespace logic {
public static class AnalyticsManager {
	////////////////////////////////////////////////////////////////////////////////////////////
	// Unity Analytics -- start
	public static bool SendStageData() {
		AnalyticsData.StageLogData sld = AnalyticsData.getStageLogData();

		// Runs before the Unity event is built, so the summary is sent even when the Unity call
		// fails. The summary also carries consumeDias, which the dictionary below does not.
		newDesignEventAttendSummary(sld);

		// Ten keys; Dictionary.Add throws on a duplicate key, so each name may appear only once.
		Dictionary<string, object> eventData = new Dictionary<string, object>();
		eventData.Add("fullIndex", sld.fullIndex);
		eventData.Add("usedHeartCount", sld.usedHeartCount);
		eventData.Add("consumeCoins", sld.consumeCoins);
		eventData.Add("earnCoins", sld.earnCoins);
		eventData.Add("dieCount", sld.dieCount);
		eventData.Add("successCount", sld.successCount);
		eventData.Add("failCount", sld.failCount);
		eventData.Add("sumDist", sld.sumDist);
		eventData.Add("sumSuccessScore", sld.sumSuccessScore);
		eventData.Add("sumFailScore", sld.sumFailScore);

		AnalyticsResult result = Analytics.CustomEvent("stageData", eventData);
		if(result == AnalyticsResult.Ok) {
			return true;
		}
		Debug.Log(string.Format("*** Stage Error *** {0}", result.ToString()));
		return false;
	}

	/// <summary>
	/// Same pattern as SendStageData, for the focus-session counters: ten values under focusData,
	/// with no GameAnalytics counterpart, returning true only on AnalyticsResult.Ok.
	/// </summary>
	public static bool SendFocusData() {
		AnalyticsData.FocusLogData fld = AnalyticsData.getFocusLogData();

		Dictionary<string, object> eventData = new Dictionary<string, object>();
		eventData.Add("time", fld.time);
		eventData.Add("totalStageStartCount", fld.totalStageStartCount);
		eventData.Add("watchAdsCount", fld.watchAdsCount);
		eventData.Add("heartsBoughtByDias", fld.heartsBoughtByDias);
		eventData.Add("coinsBoughtByDias", fld.coinsBoughtByDias);
		eventData.Add("diasBoughtByCoins", fld.diasBoughtByCoins);
		eventData.Add("itemsBoughtByCoins", fld.itemsBoughtByCoins);
		eventData.Add("heartsBoughtByAd", fld.heartsBoughtByAd);
		eventData.Add("diasBoughtByAd", fld.diasBoughtByAd);
		eventData.Add("diasBoughtByCash", fld.diasBoughtByCash);

		AnalyticsResult result = Analytics.CustomEvent("focusData", eventData);
		if(result == AnalyticsResult.Ok) {
			return true;
		}
		Debug.Log(string.Format("*** Focus Error *** {0}", result.ToString()));
		return false;
	}
	/// <summary>
	/// Hands leftover focus time to the network layer with AnalyticsData.refreshFocusTime passed as
	/// the callback; a zero amount makes no request at all.
	/// </summary>
	public static void SendFocusDataRemained(int remainedFocusTime) {
		if(remainedFocusTime == 0) {
			return;
		}

		Networks.Instance()
			.addFocusTime(remainedFocusTime, AnalyticsData.refreshFocusTime);
	}
	// Unity Analytics -- end
	////////////////////////////////////////////////////////////////////////////////////////////

	////////////////////////////////////////////////////////////////////////////////////////////
	// Game Analytics -- start
	public static void init() {
		// Uses the player id from PlayerData as the GameAnalytics custom id.
		GameAnalytics.SetCustomId(PlayerData.getSRID());
	}

	/// <summary>
	/// Stores the hero type in custom dimension 01 as the enum member's short name. A value outside
	/// the four cases leaves heroTypeName null, and that null is what gets passed on.
	/// </summary>
	public static void setHeroType(BaseHero.HeroType heroType) {
		string heroTypeName = null;
		switch(heroType) {
			case BaseHero.HeroType.DT: heroTypeName = "DT"; break;
			case BaseHero.HeroType.SG: heroTypeName = "SG"; break;
			case BaseHero.HeroType.TK: heroTypeName = "TK"; break;
			case BaseHero.HeroType.PH: heroTypeName = "PH"; break;
		}
		GameAnalytics.SetCustomDimension01(heroTypeName);
	}

	////////////////////////////////////////////////
	// Business

	public static void newBusinessEventBuyDiamonds(string currency, decimal amount, string itemId
			, string cartType, string receipt) {
		// Reports one cash purchase to both back ends: Unity Analytics takes the decimal amount
		// directly, while GameAnalytics takes an integer amount in hundredths.
		Debug.Log("Purchased : " + itemId);
		Analytics.Transaction(itemId, amount, currency, receipt, null);

		string eventId = "diamondbycash";
		// The (int) cast truncates toward zero, so 4.99 gives 499 and 4.999 also gives 499. The
		// event id matches newResourceEventDiamondByCash, so the purchase and the diamonds it
		// grants share a label.
		GameAnalytics.NewBusinessEventGooglePlay(currency, (int)(amount * 100), eventId, itemId
			, cartType, receipt, null);
	}

	////////////////////////////////////////////////
	// Resource

	public static void newResourceEventNewUser(int hearts, int diamonds) {
		// Records the starting hearts and diamonds as two Source events that share the onetime
		// event id.
		const string NEW_USER_TEXT = "onetime";
		GameAnalytics.NewResourceEvent(GAResourceFlowType.Source, "heart", hearts,
			NEW_USER_TEXT, "heartsForNewUser");
		GameAnalytics.NewResourceEvent(GAResourceFlowType.Source, "diamond", diamonds,
			NEW_USER_TEXT, "diamondsForNewUser");
	}

	/// <summary>
	/// Coin spend for a boost purchase, with the boost name as item id; unlike the earn methods
	/// below, a zero amount is still sent.
	/// </summary>
	public static void newResourceEventBuyBoost(string boostName, int coins) {
		GameAnalytics.NewResourceEvent(GAResourceFlowType.Sink, "coin", coins, "boost", boostName);
	}

	public static void newResourceEventDiamondByCash(string id, int diamonds) {
		const string eventId = "diamondbycash";
		GameAnalytics.NewResourceEvent(GAResourceFlowType.Source, "diamond", diamonds, eventId, id);
	}

	/// <summary>
	/// Logs both sides of the trade under one event id and item id: diamonds gained as Source,
	/// coins paid as Sink. newResourceEventCoinByDiamond and newResourceEventHeartByDiamond use the
	/// same pairing in other directions.
	/// </summary>
	public static void newResourceEventDiamondByCoin(string id, int coins, int diamonds) {
		const string eventId = "diamondbycoin";
		GameAnalytics.NewResourceEvent(GAResourceFlowType.Source, "diamond", diamonds, eventId, id);
		GameAnalytics.NewResourceEvent(GAResourceFlowType.Sink, "coin", coins, eventId, id);
	}

	public static void newResourceEventCoinByDiamond(int diamonds, int coins) {
		const string id = "coinsByDiamonds";
		const string eventId = "coinbydiamond";
		GameAnalytics.NewResourceEvent(GAResourceFlowType.Source, "coin", coins, eventId, id);
		GameAnalytics.NewResourceEvent(GAResourceFlowType.Sink, "diamond", diamonds, eventId, id);
	}

	public static void newResourceEventDiamondByAd(int diamonds) {
		const string eventId = "diamondbyad";
		const string id = "watchAd";
		GameAnalytics.NewResourceEvent(GAResourceFlowType.Source, "diamond", diamonds, eventId, id);
	}

	/// <summary>
	/// Each call sinks exactly one heart. The item id joins the ids with no separator, so chapter 1
	/// and stage 05 give stage.105, and pairs such as 1 and 23 versus 12 and 3 produce the same id.
	/// </summary>
	public static void newResourceEventUseHeart(string chapterID, string stageID) {
		const string eventId = "useheart";
		GameAnalytics.NewResourceEvent(GAResourceFlowType.Sink, "heart", 1, eventId,
			"stage." + chapterID + stageID);
	}

	/// <summary>
	/// Zero coins are skipped, so stages that earn nothing log no event.
	/// </summary>
	public static void newResourceEventEarnCoinsByPlay(string chapterID, string stageID, int coins) {
		if(coins == 0) {
			return;
		}

		GameAnalytics.NewResourceEvent(GAResourceFlowType.Source, "coin", coins, "earncoin"
			, "stage." + chapterID + stageID);
	}

	public static void newResourceEventEarnCoinsByNotice(int coins) {
		if(coins == 0) {
			return;
		}
		GameAnalytics.NewResourceEvent(GAResourceFlowType.Source, "coin", coins, "reward"
			, "coinsByNotice");
	}

	public static void newResourceEventEarnCoinsByPrivate(int coins) {
		if(coins == 0) {
			return;
		}
		GameAnalytics.NewResourceEvent(GAResourceFlowType.Source, "coin", coins, "reward"
			, "coinsByPrivate");
	}

	////////

	public static void newResourceEventEarnBoostsByNotice(string name, int count) {
		// The item id is the boost name plus ByNotice, keeping notice rewards apart from the
		// ByPrivate rewards of the same boost. Zero counts are skipped.
		if(count == 0) {
			return;
		}
		GameAnalytics.NewResourceEvent(GAResourceFlowType.Source, "boost", count, "reward"
			, name + "ByNotice");
	}

	public static void newResourceEventEarnBoostsByPrivate(string name, int count) {
		if(count == 0) {
			return;
		}
		GameAnalytics.NewResourceEvent(GAResourceFlowType.Source, "boost", count, "reward"
			, name + "ByPrivate");
	}
	/// <summary>
	/// Sink counterpart of the boost rewards, logged under the bare boost name; there is no zero
	/// check.
	/// </summary>
	public static void newResourceEventUseEarnedBoost(string name, int count) {
		GameAnalytics.NewResourceEvent(GAResourceFlowType.Sink, "boost", count, "boost", name);
	}

	////////

	public static void newResourceEventHeartByWaiting(string chapterID, string stageID
			, int hearts) {
		// Heart refills are tagged with the same stage.<chapter><stage> id used when a heart is
		// spent.
		GameAnalytics.NewResourceEvent(GAResourceFlowType.Source, "heart", hearts, "heartbywaiting"
			, "stage." + chapterID + stageID);
	}

	public static void newResourceEventHeartByDiamond(string chapterID, string stageID
			, int diamonds, int hearts) {
		const string eventId = "heartbydiamond";
		string id = "stage." + chapterID + stageID;
		GameAnalytics.NewResourceEvent(GAResourceFlowType.Source, "heart", hearts, eventId, id);
		GameAnalytics.NewResourceEvent(GAResourceFlowType.Sink, "diamond", diamonds, eventId, id);
	}

	public static void newResourceEventHeartByAd(string chapterID, string stageID, int hearts) {
		GameAnalytics.NewResourceEvent(GAResourceFlowType.Source, "heart", hearts, "heartbyad"
			, "stage." + chapterID + stageID);
	}

	/// <summary>
	/// Chapter unlocks use the chapter. prefix alone, distinct from the stage. ids above.
	/// </summary>
	public static void newResourceEventUnlockChapter(string chapterID, int diamonds) {
		GameAnalytics.NewResourceEvent(GAResourceFlowType.Sink, "diamond", diamonds, "unlockchapter"
			, "chapter." + chapterID);
	}

	/// <summary>
	/// Star rewards use the diamonds.chapter. and coins.chapter. prefixes, so the two reward kinds
	/// for one chapter get different item ids. Only this diamond version skips zero.
	/// </summary>
	public static void newResourceEventDiamondByStarReward(string chapterID, int diamonds) {
		if(diamonds == 0) {
			return;
		}
		GameAnalytics.NewResourceEvent(GAResourceFlowType.Source, "diamond", diamonds, "starreward"
			, "diamonds.chapter." + chapterID);
	}

	public static void newResourceEventDiamondByNotice(int diamonds) {
		if(diamonds == 0) {
			return;
		}
		GameAnalytics.NewResourceEvent(GAResourceFlowType.Source, "diamond", diamonds, "reward"
			, "diasByNotice");
	}

	public static void newResourceEventDiamondByPrivate(int diamonds) {
		if(diamonds == 0) {
			return;
		}
		GameAnalytics.NewResourceEvent(GAResourceFlowType.Source, "diamond", diamonds, "reward"
			, "diasByPrivate");
	}

	public static void newResourceEventCoinByStarReward(string chapterID, int coins) {
		GameAnalytics.NewResourceEvent(GAResourceFlowType.Source, "coin", coins, "starreward",
			"coins.chapter." + chapterID);
	}

	public static void newResourceEventEarnStars(string chapterID, int stars) {
		GameAnalytics.NewResourceEvent(GAResourceFlowType.Source, "star", stars, "earnstar"
			, "chapter." + chapterID);
	}

	////////////////////////////////////////////////
	// Progression

	public static void newProgressionEventStageStart(string chapterID, string stageID) {
		// Start carries no score. Fail and Complete below pass null for the third progression
		// level and attach the score.
		GameAnalytics.NewProgressionEvent(GAProgressionStatus.Start, chapterID, stageID);
	}

	public static void newProgressionEventStageFail(string chapterID, string stageID
				, int score) {
		GameAnalytics.NewProgressionEvent(GAProgressionStatus.Fail, chapterID, stageID
			, null, score);
	}

	public static void newProgressionEventStageComplete(string chapterID, string stageID
				, int score) {
		GameAnalytics.NewProgressionEvent(GAProgressionStatus.Complete, chapterID, stageID
			, null, score);
	}

	////////////////////////////////////////////////
	// Design

	public static void newDesignEventOptionRecord(bool isOn) {
		// Each option toggle becomes its own valueless design event id ending in on or off, for
		// example option:record:on.
		string eventId = "option:record:" + (isOn ? "on" : "off");
		GameAnalytics.NewDesignEvent(eventId);
	}

	public static void newDesignEventOptionMusic(bool isOn) {
		string eventId = "option:music:" + (isOn ? "on" : "off");
		GameAnalytics.NewDesignEvent(eventId);
	}

	public static void newDesignEventOptionSound(bool isOn) {
		string eventId = "option:sound:" + (isOn ? "on" : "off");
		GameAnalytics.NewDesignEvent(eventId);
	}

	public static void newDesignEventOptionIsLeft(bool isOn) {
		string eventId = "option:isleft:" + (isOn ? "on" : "off");
		GameAnalytics.NewDesignEvent(eventId);
	}

	/// <summary>
	/// Sends six design events whose ids share the prefix AttSum:&lt;chapter&gt;&lt;stage&gt;: and
	/// differ by suffix, each carrying one counter as its value. Chapter 1 and stage 05 yield ids
	/// like AttSum:105:usedHeart.
	/// </summary>
	public static void newDesignEventAttendSummary(AnalyticsData.StageLogData sld) {
		string eventId = "AttSum:" + sld.chapterID + sld.stageID + ":";
		GameAnalytics.NewDesignEvent(eventId + "usedHeart", sld.usedHeartCount);
		GameAnalytics.NewDesignEvent(eventId + "consumeCoins", sld.consumeCoins);
		GameAnalytics.NewDesignEvent(eventId + "consumeDias", sld.consumeDias);
		GameAnalytics.NewDesignEvent(eventId + "dieCount", sld.dieCount);
		GameAnalytics.NewDesignEvent(eventId + "failCount", sld.failCount);
		GameAnalytics.NewDesignEvent(eventId + "succCount", sld.successCount);
	}

	/// <summary>
	/// The id identifies only the stage and the death position travels as the value, so positions
	/// aggregate per stage.
	/// </summary>
	public static void newDesignEventStageDieDist(string chapterID, string stageID, int unitPos) {
		string eventId = "DieDist:" + chapterID + stageID;
		GameAnalytics.NewDesignEvent(eventId, unitPos);
	}

	/// <summary>
	/// Here the grade is baked into the id rather than sent as a value, so each grade of a stage
	/// counts separately, for example FirstGrade:105:3.
	/// </summary>
	public static void newDesignEventStageFirstGrade(string chapterID, string stageID, int grade) {
		string eventId = "FirstGrade:" + chapterID + stageID + ":" + grade;
		GameAnalytics.NewDesignEvent(eventId);
	}

	/// <summary>
	/// The id puts the boost name first, then the chapter and stage.
	/// </summary>
	public static void newDesignEventUseBoost(string chapterID, string stageID, string name) {
		string eventId = "UseBoost:" + name + ":" + chapterID + stageID;
		GameAnalytics.NewDesignEvent(eventId);
	}

	/// <summary>
	/// The count is sent as the event value, with one id per reward name.
	/// </summary>
	public static void newDesignEarnByNotice(string name, int count) {
		string eventId = "EarnByNotice:" + name;
		GameAnalytics.NewDesignEvent(eventId, count);
	}
}
}
