// Stand-in for the Facebook SDK for Unity: the account a host names in a JSON file (FB.SettingsPath), read on each call
// and written back when a call changes it:
// {"user":{"id","name","picture":"<url>"}, "friends":[{"id","name","picture"}], "invitable_friends":[...],
//  "apprequests":[{"id","from":{"id","name"},"object":{"id"},"action_type":"send"|"askfor","data","created_time"}],
//  "permissions":["public_profile",...], "logged_in":bool, "shares":[...]}
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace Facebook.Unity
{
	internal static class FacebookSettings
	{
		static long lastId = 900000000000;
		// JSON text as written, without escaping '+' and the like.
		public static readonly JsonSerializerOptions Plain = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
		static readonly JsonSerializerOptions Indented = new JsonSerializerOptions(Plain) { WriteIndented = true };

		// The settings, or an error ("no settings" when no file is named or found).
		public static JsonObject Load(out string error)
		{
			error = null;
			string path = FB.SettingsPath;
			if (string.IsNullOrEmpty(path) || !File.Exists(path))
			{
				error = "no settings";
				return null;
			}
			try
			{
				JsonObject s = JsonNode.Parse(File.ReadAllText(path)) as JsonObject;
				if (s == null)
					error = "settings are not a JSON object";
				return s;
			}
			catch (JsonException e)
			{
				error = "bad settings: " + e.Message;
				return null;
			}
		}

		public static void Save(JsonObject s)
		{
			File.WriteAllText(FB.SettingsPath, s.ToJsonString(Indented));
		}

		public static JsonObject User(JsonObject s)
		{
			JsonObject user = s["user"] as JsonObject;
			if (user == null || string.IsNullOrEmpty(Text(user, "id")))
				throw new InvalidOperationException("no user in settings");
			return user;
		}

		// The named array of the settings (empty when missing).
		public static JsonArray List(JsonObject s, string key)
		{
			return s[key] as JsonArray ?? new JsonArray();
		}

		// Appends an entry to the named array, adding the array when missing.
		public static void Add(JsonObject s, string key, JsonNode entry)
		{
			if (!(s[key] is JsonArray))
				s[key] = new JsonArray();
			s[key].AsArray().Add(entry);
		}

		public static string Text(JsonNode node, string key)
		{
			JsonValue v = (node as JsonObject)?[key] as JsonValue;
			return v == null ? null : v.ToString();
		}

		// A person as the Graph API gives it: id, name, picture.data.url (a plain URL string in the settings is wrapped).
		public static JsonObject Profile(JsonNode person)
		{
			string id = Text(person, "id");
			JsonNode picture = person["picture"];
			if (picture is JsonValue || picture == null)
			{
				string url = picture == null ? "http://127.0.0.1/picture/" + id + ".png" : picture.ToString();
				picture = new JsonObject { ["data"] = new JsonObject { ["url"] = url, ["is_silhouette"] = false } };
			}
			return new JsonObject { ["id"] = id, ["name"] = Text(person, "name") ?? string.Empty, ["picture"] = picture.DeepClone() };
		}

		// A fresh numeric id above every id the settings hold.
		public static string NewId(JsonObject s)
		{
			foreach (string key in new[] { "apprequests", "shares" })
				foreach (JsonNode entry in List(s, key))
				{
					long n;
					string id = Text(entry, "id") ?? string.Empty;
					if (long.TryParse(id.Split('_')[0], out n) && n > lastId)
						lastId = n;
				}
			return (++lastId).ToString();
		}

		public static string Now()
		{
			return DateTime.UtcNow.ToString("yyyy-MM-dd'T'HH:mm:ss") + "+0000";
		}

		// Parsed JSON as nested Dictionary<string, object> / List<object> / string / long / double / bool.
		public static object ToPlain(JsonNode node)
		{
			if (node is JsonObject obj)
			{
				Dictionary<string, object> dic = new Dictionary<string, object>();
				foreach (KeyValuePair<string, JsonNode> pair in obj)
					dic[pair.Key] = ToPlain(pair.Value);
				return dic;
			}
			if (node is JsonArray array)
			{
				List<object> list = new List<object>();
				foreach (JsonNode item in array)
					list.Add(ToPlain(item));
				return list;
			}
			if (node == null)
				return null;
			switch (node.GetValueKind())
			{
				case JsonValueKind.String: return node.GetValue<string>();
				case JsonValueKind.True: return true;
				case JsonValueKind.False: return false;
				case JsonValueKind.Number:
					long l;
					return long.TryParse(node.ToJsonString(), out l) ? (object)l : double.Parse(node.ToJsonString(), System.Globalization.CultureInfo.InvariantCulture);
				default: return null;
			}
		}
	}
}
