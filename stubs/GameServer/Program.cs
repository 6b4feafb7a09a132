// Stand-in for the game's server: a small HTTP server on http://127.0.0.1:<port>/ (port from the first argument,
// default 8686) that keeps what clients upload in memory and answers from it.
//
//   POST /cmd                  the client's commands: {"Cmd": "<CmdType name>", "UDID": ..., <fields>} -> {"error":0, ...}
//   POST /save_user_data       keeps one save per UInfo.UDID; {"error":0}, or {"error":6,"userData":<stored UInfo>}
//                              on a conflict (no ForceSave, another DataID and a different Misc)
//   POST /get_friend_brief     {"error":0,"data":[{"UDID","MaxLevel"}]} for the asked ids (IdArray) that have a save
//   POST /add_feedback         keeps the feedback; {"error":0}
//   POST /check_google_receipt {"errorCode":0} only for receipts allowed by /test/allow_receipt, else {"errorCode":1}
//   POST /test/allow_receipt   the body (the receipt's original JSON) becomes an allowed receipt
//   GET  /test/feedback, /test/saves, /health
// Paths are matched on their end, so a base URL with a path prefix works too.
using System.Net;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace GameServer
{
	public static class Program
	{
		public static int Main(string[] args)
		{
			int port = 8686;
			if (args.Length > 0 && !int.TryParse(args[0], out port))
			{
				Console.Error.WriteLine("Bad port: " + args[0]);
				return 2;
			}

			string prefix = "http://127.0.0.1:" + port + "/";
			HttpListener listener = new HttpListener();
			listener.Prefixes.Add(prefix);
			listener.Start();
			Console.CancelKeyPress += (s, e) => { e.Cancel = true; listener.Stop(); };
			Console.WriteLine("Game server listening on " + prefix);

			Server server = new Server();
			while (listener.IsListening)
			{
				HttpListenerContext context;
				try
				{
					context = listener.GetContext();
				}
				catch (HttpListenerException)
				{
					break;
				}
				catch (ObjectDisposedException)
				{
					break;
				}
				server.Serve(context);
			}
			return 0;
		}
	}

	// One user of the command endpoint.
	class User
	{
		public string UDID;
		public string DID = string.Empty;
		public string Name = string.Empty;
		public string IconData = string.Empty;
		public long TotalStar;
		public long Progress;
		public string SocialId = string.Empty;
		public string ActiveTime = string.Empty;
		public HashSet<string> Friends = new HashSet<string>();
		public List<JsonObject> SocialInfos = new List<JsonObject>();
	}

	class Server
	{
		readonly Dictionary<string, User> mUsers = new Dictionary<string, User>();
		readonly Dictionary<string, string> mDidToUdid = new Dictionary<string, string>();
		readonly Dictionary<string, string> mSocialToUdid = new Dictionary<string, string>();
		readonly Dictionary<string, Dictionary<string, long>> mScores = new Dictionary<string, Dictionary<string, long>>();
		readonly Dictionary<string, JsonObject> mSaves = new Dictionary<string, JsonObject>();
		readonly List<JsonNode> mFeedback = new List<JsonNode>();
		readonly HashSet<string> mAllowedReceipts = new HashSet<string>();
		int mNextUser = 1;
		int mNextDevice = 1;

		public void Serve(HttpListenerContext context)
		{
			HttpListenerRequest request = context.Request;
			string path = request.Url.AbsolutePath.Trim('/');
			string body;
			using (StreamReader reader = new StreamReader(request.InputStream, Encoding.UTF8))
			{
				body = reader.ReadToEnd();
			}

			int status = 200;
			JsonNode answer;
			try
			{
				answer = Route(request.HttpMethod, path, body, ref status);
			}
			catch (Exception e)
			{
				status = 500;
				answer = new JsonObject { ["error"] = 1, ["message"] = e.Message };
			}
			Console.WriteLine(request.HttpMethod + " /" + path + " -> " + status);

			byte[] bytes = Encoding.UTF8.GetBytes(answer.ToJsonString());
			context.Response.StatusCode = status;
			context.Response.ContentType = "application/json; charset=utf-8";
			context.Response.ContentLength64 = bytes.Length;
			context.Response.OutputStream.Write(bytes, 0, bytes.Length);
			context.Response.OutputStream.Close();
		}

		static bool Is(string path, string name)
		{
			return path == name || path.EndsWith("/" + name);
		}

		JsonNode Route(string method, string path, string body, ref int status)
		{
			if (method == "GET")
			{
				if (Is(path, "health")) return new JsonObject { ["ok"] = true };
				if (Is(path, "test/feedback")) return new JsonArray(mFeedback.Select(f => f.DeepClone()).ToArray());
				if (Is(path, "test/saves"))
				{
					JsonObject saves = new JsonObject();
					foreach (KeyValuePair<string, JsonObject> kv in mSaves)
						saves[kv.Key] = kv.Value.DeepClone();
					return saves;
				}
			}
			else if (method == "POST")
			{
				if (Is(path, "test/allow_receipt"))
				{
					mAllowedReceipts.Add(ReceiptKey(ReceiptOf(body)));
					return new JsonObject { ["error"] = 0 };
				}
				if (Is(path, "cmd")) return Command(ParseObject(body));
				if (Is(path, "save_user_data")) return SaveUserData(ParseObject(body));
				if (Is(path, "get_friend_brief")) return FriendBrief(ParseObject(body));
				if (Is(path, "add_feedback"))
				{
					mFeedback.Add(ParseObject(body) ?? (JsonNode)JsonValue.Create(body));
					return new JsonObject { ["error"] = 0 };
				}
				if (Is(path, "check_google_receipt"))
				{
					string receipt = Str(ParseObject(body), "receiptData");
					bool allowed = mAllowedReceipts.Contains(ReceiptKey(receipt));
					return new JsonObject { ["errorCode"] = allowed ? 0 : 1 };
				}
			}
			status = 404;
			return new JsonObject { ["error"] = 1, ["message"] = "not found" };
		}

		// ---- plain endpoints ----

		JsonNode SaveUserData(JsonObject body)
		{
			JsonObject info = body == null ? null : body["UInfo"] as JsonObject;
			string udid = Str(info, "UDID");
			if (string.IsNullOrEmpty(udid))
				return new JsonObject { ["error"] = 1 };

			bool force = body["ForceSave"] is JsonValue v && v.TryGetValue(out bool b) && b;
			JsonObject stored;
			if (!force && mSaves.TryGetValue(udid, out stored)
				&& Str(stored, "DataID") != Str(info, "DataID")
				&& !JsonNode.DeepEquals(stored["Misc"], info["Misc"]))
			{
				return new JsonObject { ["error"] = 6, ["userData"] = stored.DeepClone() };
			}

			mSaves[udid] = (JsonObject)info.DeepClone();
			return new JsonObject { ["error"] = 0 };
		}

		JsonNode FriendBrief(JsonObject body)
		{
			JsonArray data = new JsonArray();
			JsonArray ids = body == null ? null : body["IdArray"] as JsonArray;
			if (ids != null)
			{
				foreach (JsonNode id in ids)
				{
					string key = id == null ? null : id.ToString();
					JsonObject save;
					if (key != null && mSaves.TryGetValue(key, out save))
						data.Add(new JsonObject { ["UDID"] = key, ["MaxLevel"] = Num(save, "MaxLevel") });
				}
			}
			return new JsonObject { ["error"] = 0, ["data"] = data };
		}

		// The receipt of an allow call: the body itself, or its "receiptData" string.
		static string ReceiptOf(string body)
		{
			JsonObject obj = ParseObject(body);
			if (obj != null && obj["receiptData"] is JsonValue)
				return Str(obj, "receiptData");
			return body;
		}

		// Receipts compare as minified JSON when they are JSON, else as trimmed text.
		static string ReceiptKey(string receipt)
		{
			if (receipt == null)
				return string.Empty;
			try
			{
				JsonNode node = JsonNode.Parse(receipt);
				return node == null ? receipt.Trim() : node.ToJsonString();
			}
			catch (JsonException)
			{
				return receipt.Trim();
			}
		}

		// ---- commands ----

		JsonNode Command(JsonObject body)
		{
			if (body == null)
				return Error(1, "bad body");
			string cmd = Str(body, "Cmd");
			string udid = Str(body, "UDID");

			if (cmd == "FetchUDID")
				return FetchUDID(body);
			if (cmd == "LinkFromSocial")
			{
				string linked;
				if (mSocialToUdid.TryGetValue(Str(body, "SocialType") + ":" + Str(body, "SocialId"), out linked))
					return Ok(new JsonObject { ["UDID"] = linked, ["DID"] = mUsers[linked].DID });
				return Error(3, "not linked");
			}
			if (string.IsNullOrEmpty(udid))
				return Error(2, "no UDID");

			User user = GetUser(udid);
			user.ActiveTime = DateTime.UtcNow.Ticks.ToString();
			switch (cmd)
			{
				case "FetchDID":
					return Ok(new JsonObject { ["DID"] = user.DID });
				case "FetchUserInfo":
					return Ok(Info(user));
				case "FetchServerTime":
					return Ok(new JsonObject { ["ServerTime"] = DateTime.UtcNow.Ticks, ["UnixTime"] = DateTimeOffset.UtcNow.ToUnixTimeSeconds() });
				case "ChangePortrait":
				case "UploadData":
					return Ok(null);
				case "ChangeName":
					user.Name = Str(body, "NewName");
					return Ok(null);
				case "LinkToSocial":
					user.SocialId = Str(body, "SocialId");
					mSocialToUdid[Str(body, "SocialType") + ":" + user.SocialId] = udid;
					return Ok(null);
				case "FetchData":
					return Ok(Items(user));
				case "AddFriend":
					AddInfo(Str(body, "FriendUDID"), cmd, udid, null);
					return Ok(null);
				case "ConfirmAddFriend":
					MakeFriends(udid, Str(body, "FriendUDID"));
					RemoveInfo(user, "AddFriend", Str(body, "FriendUDID"));
					return Ok(null);
				case "AddFacebookFriend":
					foreach (string fbId in StrList(body, "FriendFacebookID"))
					{
						string friend;
						if (mSocialToUdid.TryGetValue("facebook:" + fbId, out friend))
							MakeFriends(udid, friend);
					}
					return Ok(null);
				case "DelFriend":
					string gone = Str(body, "FriendUDID");
					user.Friends.Remove(gone);
					if (mUsers.ContainsKey(gone))
						mUsers[gone].Friends.Remove(udid);
					return Ok(null);
				case "FetchFriends":
					return Ok(new JsonObject { ["Friends"] = Infos(StrList(body, "FriendUDIDs")) });
				case "FetchUserDetails":
					return Ok(new JsonObject { ["Friends"] = Infos(StrList(body, "UserUDIDs")) });
				case "FetchRecommendFriends":
					List<string> others = mUsers.Keys.Where(id => id != udid && !user.Friends.Contains(id)).Take(10).ToList();
					return Ok(new JsonObject { ["Friends"] = Infos(others) });
				case "FetchSocialInfos":
					return Ok(new JsonObject { ["Infos"] = new JsonArray(user.SocialInfos.Select(i => i.DeepClone()).ToArray()) });
				case "DelSocialInfos":
					user.SocialInfos.Clear();
					return Ok(null);
				case "RequestStamina":
				case "UnlockLevel":
					AddInfo(Str(body, "FriendUDID"), cmd, udid, body["LevelId"]);
					return Ok(null);
				case "ConfirmRequestStamina":
				case "ConfirmUnlockLevel":
					AddInfo(Str(body, "FriendUDID"), cmd, udid, body["LevelId"]);
					RemoveInfo(user, cmd.Substring("Confirm".Length), Str(body, "FriendUDID"));
					return Ok(null);
				case "IgnoreRequestStamina":
					RemoveInfo(user, "RequestStamina", Str(body, "FriendUDID"));
					return Ok(null);
				case "UpdateScore":
					string level = Str(body, "LevelId");
					long score;
					long.TryParse(Str(body, "Score"), out score);
					if (!mScores.ContainsKey(level))
						mScores[level] = new Dictionary<string, long>();
					long old;
					if (!mScores[level].TryGetValue(udid, out old) || score > old)
						mScores[level][udid] = score;
					return Ok(null);
				case "FetchFriendsScore":
					return Ok(Scores(Str(body, "LevelId"), StrList(body, "FriendIDs")));
				case "FetchRank":
					return Ok(Scores(Str(body, "LevelId"), null));
				case "PurchaseItem":
					JsonObject receipt = body["receiptData"] as JsonObject;
					bool allowed = mAllowedReceipts.Contains(ReceiptKey(Str(receipt, "receipt")))
						|| mAllowedReceipts.Contains(ReceiptKey(Str(body, "ReceiptId")));
					return allowed ? Ok(null) : Error(1, "receipt not verified");
				default:
					return Error(1, "unknown command " + cmd);
			}
		}

		JsonNode FetchUDID(JsonObject body)
		{
			string did = Str(body, "DID");
			if (string.IsNullOrEmpty(did))
				did = "DID" + (mNextDevice++).ToString("D6");
			string udid;
			if (!mDidToUdid.TryGetValue(did, out udid))
			{
				do
				{
					udid = (10000000 + mNextUser++).ToString();
				} while (mUsers.ContainsKey(udid));
				mDidToUdid[did] = udid;
			}
			User user = GetUser(udid);
			user.DID = did;
			if (body.ContainsKey("TotalStar"))
				user.TotalStar = Num(body, "TotalStar");
			if (body.ContainsKey("Progress"))
				user.Progress = Num(body, "Progress");
			if (!string.IsNullOrEmpty(Str(body, "IconData")))
				user.IconData = Str(body, "IconData");
			user.ActiveTime = DateTime.UtcNow.Ticks.ToString();
			return Ok(new JsonObject { ["UDID"] = udid, ["DID"] = did });
		}

		User GetUser(string udid)
		{
			User user;
			if (!mUsers.TryGetValue(udid, out user))
			{
				user = new User { UDID = udid };
				mUsers[udid] = user;
			}
			return user;
		}

		void MakeFriends(string a, string b)
		{
			if (string.IsNullOrEmpty(a) || string.IsNullOrEmpty(b) || a == b)
				return;
			GetUser(a).Friends.Add(b);
			GetUser(b).Friends.Add(a);
		}

		void AddInfo(string to, string type, string from, JsonNode level)
		{
			if (string.IsNullOrEmpty(to))
				return;
			JsonObject info = new JsonObject { ["Type"] = type, ["From"] = from, ["Time"] = DateTime.UtcNow.Ticks };
			if (level != null)
				info["LevelId"] = level.DeepClone();
			GetUser(to).SocialInfos.Add(info);
		}

		static void RemoveInfo(User user, string type, string from)
		{
			user.SocialInfos.RemoveAll(i => Str(i, "Type") == type && Str(i, "From") == from);
		}

		JsonObject Info(User user)
		{
			return new JsonObject
			{
				["UDID"] = user.UDID,
				["DID"] = user.DID,
				["Name"] = user.Name,
				["IconData"] = user.IconData,
				["Progress"] = user.Progress,
				["TotalStar"] = user.TotalStar,
				["ActiveTime"] = user.ActiveTime,
			};
		}

		JsonArray Infos(IEnumerable<string> udids)
		{
			JsonArray array = new JsonArray();
			foreach (string udid in udids)
			{
				User user;
				if (mUsers.TryGetValue(udid, out user))
					array.Add(Info(user));
			}
			return array;
		}

		// The items of the save linked to the user's social id, as {ItemKeys, ItemValues}.
		JsonObject Items(User user)
		{
			JsonObject result = new JsonObject();
			JsonObject save;
			if (string.IsNullOrEmpty(user.SocialId) || !mSaves.TryGetValue(user.SocialId, out save))
				return result;
			JsonObject items = (save["Misc"] as JsonObject)?["items"] as JsonObject;
			if (items == null)
				return result;
			JsonArray keys = new JsonArray();
			JsonArray values = new JsonArray();
			foreach (KeyValuePair<string, JsonNode> kv in items)
			{
				long key;
				if (!long.TryParse(kv.Key, out key))
					continue;
				keys.Add(key);
				values.Add(NumOf(kv.Value));
			}
			result["ItemKeys"] = keys;
			result["ItemValues"] = values;
			return result;
		}

		// Scores of a level, best first: of the given ids, or the top 50 of everyone.
		JsonObject Scores(string level, List<string> ids)
		{
			JsonArray array = new JsonArray();
			Dictionary<string, long> scores;
			if (mScores.TryGetValue(level, out scores))
			{
				IEnumerable<KeyValuePair<string, long>> chosen = scores;
				if (ids != null)
					chosen = chosen.Where(kv => ids.Contains(kv.Key));
				foreach (KeyValuePair<string, long> kv in chosen.OrderByDescending(kv => kv.Value).Take(50))
				{
					User user = GetUser(kv.Key);
					array.Add(new JsonObject { ["UDID"] = kv.Key, ["Name"] = user.Name, ["Score"] = kv.Value.ToString(), ["Image"] = string.Empty });
				}
			}
			return new JsonObject { ["LevelId"] = level, ["Scores"] = array };
		}

		// ---- JSON helpers ----

		static JsonObject Ok(JsonObject data)
		{
			JsonObject answer = new JsonObject { ["error"] = 0 };
			if (data != null)
			{
				foreach (KeyValuePair<string, JsonNode> kv in data.ToList())
				{
					data.Remove(kv.Key);
					answer[kv.Key] = kv.Value;
				}
			}
			return answer;
		}

		static JsonObject Error(int code, string message)
		{
			return new JsonObject { ["error"] = code, ["message"] = message };
		}

		static JsonObject ParseObject(string text)
		{
			try
			{
				return JsonNode.Parse(text) as JsonObject;
			}
			catch (JsonException)
			{
				return null;
			}
		}

		static string Str(JsonObject obj, string key)
		{
			JsonNode node = obj == null ? null : obj[key];
			if (node == null)
				return string.Empty;
			if (node is JsonValue value && value.TryGetValue(out string s))
				return s;
			return node.ToJsonString();
		}

		static long Num(JsonObject obj, string key)
		{
			return NumOf(obj == null ? null : obj[key]);
		}

		static long NumOf(JsonNode node)
		{
			if (node is JsonValue value)
			{
				if (value.TryGetValue(out long l)) return l;
				if (value.TryGetValue(out double d)) return (long)d;
				if (value.TryGetValue(out string s) && long.TryParse(s, out l)) return l;
			}
			return 0;
		}

		static List<string> StrList(JsonObject obj, string key)
		{
			List<string> list = new List<string>();
			if (obj != null && obj[key] is JsonArray array)
			{
				foreach (JsonNode node in array)
				{
					if (node is JsonValue value && value.TryGetValue(out string s))
						list.Add(s);
				}
			}
			return list;
		}
	}
}
