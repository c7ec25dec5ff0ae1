// Stands in for the GameAnalytics SDK: keeps every event it is given, as text, in order.
using System.Collections.Generic;

namespace GameAnalyticsSDK
{
	public enum GAResourceFlowType { Source, Sink }

	public enum GAProgressionStatus { Start, Complete, Fail }

	public static class GameAnalytics
	{
		public static readonly List<string> events = new List<string>();
		public static string customId;
		public static string customDimension01;

		public static void SetCustomId(string id) { customId = id; }

		public static void SetCustomDimension01(string dimension) { customDimension01 = dimension; }

		public static void NewBusinessEventGooglePlay(string currency, int amount, string itemType, string itemId,
			string cartType, string receipt, string signature)
		{
			// Receipt and signature are dropped here, unlike the GameAnalytics SDK, which sends
			// them to validate the purchase; this stub only joins the other fields into text and
			// keeps it.
			add("business", currency, amount, itemType, itemId, cartType);
		}

		public static void NewResourceEvent(GAResourceFlowType flowType, string currency, float amount,
			string itemType, string itemId)
		{
			add("resource", flowType, currency, amount, itemType, itemId);
		}

		public static void NewProgressionEvent(GAProgressionStatus status, string progression01, string progression02)
		{
			add("progression", status, progression01, progression02);
		}

		public static void NewProgressionEvent(GAProgressionStatus status, string progression01, string progression02,
			string progression03, int score)
		{
			add("progression", status, progression01, progression02, progression03, score);
		}

		public static void NewDesignEvent(string eventName) { add("design", eventName); }

		public static void NewDesignEvent(string eventName, float eventValue) { add("design", eventName, eventValue); }

		static void add(params object[] parts)
		{
			events.Add(string.Join(":", parts));
		}
	}
}
