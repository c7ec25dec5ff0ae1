// Stands in for the game's web API (game-api.example/prod) and CDN (game-cdn.example) that WWW reaches.
// It keeps what the game posts (players, Google ids, focus time, purchases, notice confirmations) in
// memory and in a file under Application.persistentDataPath, and serves its own files from ServerData/.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.Json.Nodes;
using UnityEngine;

namespace Server
{
	public static class GameServer
	{
		const string ApiRoot = "https://game-api.example/prod/";
		const string CdnRoot = "https://game-cdn.example/";

		static string _statePath;
		static JsonObject _state;

		public static string DataFolder { get { return Path.Combine(AppContext.BaseDirectory, "ServerData"); } }

		public static string Handle(string url, byte[] body, Dictionary<string, string> headers, out string error)
		{
			error = null;
			if (url.StartsWith(CdnRoot))
			{
				string file = Path.Combine(DataFolder, url.Substring(CdnRoot.Length));
				if (url.Substring(CdnRoot.Length) == "ver" && File.Exists(file)) return File.ReadAllText(file).Trim();
				error = "404 Not Found";
				return null;
			}
			if (!url.StartsWith(ApiRoot))
			{
				error = "Cannot resolve destination host";
				return null;
			}
			JsonObject req = body == null ? null : JsonNode.Parse(Encoding.UTF8.GetString(body)) as JsonObject;
			string endpoint = url.Substring(ApiRoot.Length);
			JsonObject state = load();
			string reply = "\"ok\"";
			switch (endpoint)
			{
				case "login":
				{
					JsonObject item = (JsonObject)req["Item"];
					JsonObject user = userOf(state, (string)item["srid"]);
					foreach (KeyValuePair<string, JsonNode> kv in item)
					{
						if (kv.Key != "srid") user[kv.Key] = kv.Value == null ? null : kv.Value.DeepClone();
					}
					user["logins"] = (int)user["logins"] + 1;
					break;
				}
				case "logpurchase":
					((JsonArray)state["purchases"]).Add(req.DeepClone());
					break;
				case "google":
					userOf(state, (string)req["srid"])["gamerID"] = (string)req["gamerID"];
					break;
				case "addfocustime":
				{
					JsonObject user = userOf(state, (string)req["srid"]);
					user["focusTime"] = (int)user["focusTime"] + (int)req["ft"];
					break;
				}
				case "getuserinfo":
					return "\"" + (string)userOf(state, (string)req["srid"])["role"] + "\"";
				case "confirmnotice":
				{
					string ts = ((long)req["timestamp"]).ToString();
					JsonObject confirms = (JsonObject)state["confirms"];
					if (confirms[ts] == null) confirms[ts] = new JsonArray();
					JsonArray players = (JsonArray)confirms[ts];
					string srid = (string)req["srid"];
					foreach (JsonNode p in players)
					{
						if ((string)p == srid) return reply;
					}
					players.Add(srid);
					break;
				}
				case "getconfirmcount":
					return confirmCount(state, (long)req["timestamp"]).ToString();
				case "getlatestnotice":
				case "testgetlatestnotice":
					return latestNotice(state, endpoint == "getlatestnotice" ? "notice.json" : "testnotice.json");
				default:
					error = "404 Not Found";
					return null;
			}
			save();
			return reply;
		}

		public static string BundleFolder(string url, int version, out string error)
		{
			error = null;
			string root = CdnRoot + "AssetBundles/";
			string name = url.StartsWith(root) ? url.Substring(root.Length) : null;
			if (!string.IsNullOrEmpty(name) && name.IndexOf("..") < 0)
			{
				string folder = Path.Combine(DataFolder, "AssetBundles", name);
				if (Directory.Exists(folder)) return folder;
			}
			error = "404 Not Found";
			return null;
		}

		static int confirmCount(JsonObject state, long timestamp)
		{
			JsonArray players = state["confirms"][timestamp.ToString()] as JsonArray;
			return players == null ? 0 : players.Count;
		}

		static string latestNotice(JsonObject state, string fileName)
		{
			string file = Path.Combine(DataFolder, fileName);
			JsonObject latest = null;
			if (File.Exists(file))
			{
				foreach (JsonNode n in JsonNode.Parse(File.ReadAllText(file)).AsArray())
				{
					if (latest == null || (long)n["timestamp"] > (long)latest["timestamp"]) latest = (JsonObject)n;
				}
			}
			if (latest == null) return "[]";
			latest = (JsonObject)latest.DeepClone();
			latest["confCount"] = confirmCount(state, (long)latest["timestamp"]);
			return new JsonArray(latest).ToJsonString();
		}

		static JsonObject userOf(JsonObject state, string srid)
		{
			JsonObject users = (JsonObject)state["users"];
			if (users[srid ?? ""] == null)
			{
				users[srid ?? ""] = new JsonObject { ["role"] = "User", ["logins"] = 0, ["focusTime"] = 0 };
			}
			return (JsonObject)users[srid ?? ""];
		}

		static JsonObject load()
		{
			string path = Path.Combine(Application.persistentDataPath, "server-state.json");
			if (_state == null || path != _statePath)
			{
				_statePath = path;
				_state = File.Exists(path) ? (JsonObject)JsonNode.Parse(File.ReadAllText(path)) : new JsonObject
				{
					["users"] = new JsonObject(), ["confirms"] = new JsonObject(), ["purchases"] = new JsonArray()
				};
			}
			return _state;
		}

		static void save()
		{
			Directory.CreateDirectory(Path.GetDirectoryName(_statePath));
			File.WriteAllText(_statePath, _state.ToJsonString());
		}
	}
}
