// Stand-in for the Facebook SDK for Unity (FB): a plain sign-in. Init completes at once; login, Graph calls, app requests
// and shares answer at once from the settings file FB.SettingsPath, and all fail with "no settings" when none is named.
// Login always succeeds, granting what is asked; the Graph API takes an app request's id only to DELETE it.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;
using UnityEngine;

namespace Facebook.Unity
{
	public static class FB
	{
		// The host's settings file (JSON, see FacebookSettings); defaults to the FB_SETTINGS environment variable.
		public static string SettingsPath = Environment.GetEnvironmentVariable("FB_SETTINGS");

		public static bool IsInitialized { get; private set; }
		public static bool IsLoggedIn { get { return AccessToken.CurrentAccessToken != null; } }

		/// <summary>
		/// onHideUnity and authResponse are ignored, and onHideUnity is never called, whereas the
		/// SDK calls it when its own interface covers or uncovers the game.
		/// </summary>
		public static void Init(InitDelegate onInitComplete = null, HideUnityDelegate onHideUnity = null, string authResponse = null)
		{
			IsInitialized = true;
			// A token kept from an earlier login ("logged_in": true) is restored, as the SDK's token cache does.
			string error;
			JsonObject s = FacebookSettings.Load(out error);
			if (s != null && (bool?)s["logged_in"] == true && s["user"] is JsonObject)
				AccessToken.CurrentAccessToken = new AccessToken(FacebookSettings.Text(s["user"], "id"), Permissions(s));
			if (onInitComplete != null)
				onInitComplete();
		}

		// Test hook: forget the session (not initialized, no token), as a restarted app.
		public static void ResetSession()
		{
			IsInitialized = false;
			AccessToken.CurrentAccessToken = null;
		}

		/// <summary>
		/// Does nothing here; the SDK logs an app activation event for App Events.
		/// </summary>
		public static void ActivateApp() { }

		public static void LogInWithReadPermissions(IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null)
		{
			LogIn(permissions, callback);
		}

		/// <summary>
		/// Takes the same path as LogInWithReadPermissions, with no dialog and no way to cancel,
		/// and read and publish permissions are not told apart as the SDK tells them apart.
		/// </summary>
		public static void LogInWithPublishPermissions(IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null)
		{
			LogIn(permissions, callback);
		}

		public static void LogOut()
		{
			AccessToken.CurrentAccessToken = null;
			Exchange(false, s => { s["logged_in"] = false; return new JsonObject(); });
		}

		public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback = null, IDictionary<string, string> formData = null)
		{
			// The query after '?' is dropped, so fields or limits asked there do not shape the
			// answer as they would on the Graph API.
			string path = query.Split('?')[0].Trim('/');
			FacebookResult r = Exchange(true, s => Graph(s, path, method, formData));
			// A blank 1x1 texture; the SDK gives the downloaded picture.
			if (r.Error == null && path == "me/picture")
				r.Texture = new Texture2D(1, 1);
			if (callback != null)
				callback(r);
		}

		// A request to friends; each recipient gets an entry in the settings' "apprequests".
		public static void AppRequest(string message, OGActionType actionType, string objectId, IEnumerable<string> to, string data = "", string title = "", FacebookDelegate<IAppRequestResult> callback = null)
		{
			Request(message, actionType.ToString().ToLowerInvariant(), objectId, to, data, title, callback);
		}

		/// <summary>
		/// filters, excludeIds and maxRecipients are ignored; in the SDK they shape the friend
		/// selector.
		/// </summary>
		public static void AppRequest(string message, IEnumerable<string> to = null, IEnumerable<object> filters = null, IEnumerable<string> excludeIds = null, int? maxRecipients = null, string data = "", string title = "", FacebookDelegate<IAppRequestResult> callback = null)
		{
			Request(message, null, null, to, data, title, callback);
		}

		// A shared link, kept in the settings' "shares".
		public static void ShareLink(Uri contentURL = null, string contentTitle = "", string contentDescription = "", Uri photoURL = null, FacebookDelegate<IShareResult> callback = null)
		{
			// No share dialog is shown, so a share with settings and a login can't be cancelled
			// and always completes.
			Share("link", contentURL, photoURL, contentTitle, contentDescription, callback);
		}

		public static class Mobile
		{
			// An app invite, kept in the settings' "shares".
			public static void AppInvite(Uri appLinkUrl, Uri previewImageUrl = null, FacebookDelegate<IAppInviteResult> callback = null)
			{
				Share("app_invite", appLinkUrl, previewImageUrl, string.Empty, string.Empty, callback);
			}
		}

		static void LogIn(IEnumerable<string> permissions, FacebookDelegate<ILoginResult> callback)
		{
			AccessToken token = null;
			FacebookResult r = Exchange(false, s => {
				JsonObject user = FacebookSettings.User(s);
				// The user grants what is asked.
				foreach (string p in permissions ?? Enumerable.Empty<string>())
					if (!Permissions(s).Contains(p))
						FacebookSettings.Add(s, "permissions", p);
				s["logged_in"] = true;
				token = new AccessToken(FacebookSettings.Text(user, "id"), Permissions(s));
				return new JsonObject { ["user_id"] = token.UserId, ["access_token"] = token.TokenString,
					["granted_permissions"] = new JsonArray(token.Permissions.Select(p => (JsonNode)p).ToArray()) };
			});
			if (r.Error == null && !r.Cancelled)
			{
				AccessToken.CurrentAccessToken = token;
				r.AccessToken = token;
			}
			if (callback != null)
				callback(r);
		}

		static List<string> Permissions(JsonObject s)
		{
			return FacebookSettings.List(s, "permissions").Select(p => p.ToString()).ToList();
		}

		static JsonObject Graph(JsonObject s, string path, HttpMethod method, IDictionary<string, string> formData)
		{
			JsonObject user = FacebookSettings.User(s);
			JsonArray requests = FacebookSettings.List(s, "apprequests");
			if (method == HttpMethod.GET && path == "me")
				return FacebookSettings.Profile(user);
			if (method == HttpMethod.GET && path == "me/picture")
				return new JsonObject { ["data"] = FacebookSettings.Profile(user)["picture"]["data"].DeepClone() };
			if (method == HttpMethod.GET && (path == "me/friends" || path == "me/invitable_friends"))
			{
				JsonArray people = new JsonArray(FacebookSettings.List(s, path.Substring(3)).Select(p => (JsonNode)FacebookSettings.Profile(p)).ToArray());
				// total_count is just the number listed; for me/friends the Graph API counts all
				// of the user's friends, listed or not.
				return new JsonObject { ["data"] = people, ["summary"] = new JsonObject { ["total_count"] = people.Count } };
			}
			if (method == HttpMethod.GET && path == "me/apprequests")
				return new JsonObject { ["data"] = new JsonArray(requests.Where(r => FacebookSettings.Text(r["from"], "id") != FacebookSettings.Text(user, "id")).Select(r => r.DeepClone()).ToArray()) };
			if (method == HttpMethod.GET && path == "me/permissions")
				return new JsonObject { ["data"] = new JsonArray(Permissions(s).Select(p => (JsonNode)new JsonObject { ["permission"] = p, ["status"] = "granted" }).ToArray()) };
			if (method == HttpMethod.POST && path == "me/feed")
			{
				JsonObject post = new JsonObject { ["id"] = FacebookSettings.Text(user, "id") + "_" + FacebookSettings.NewId(s), ["type"] = "feed", ["created_time"] = FacebookSettings.Now() };
				foreach (KeyValuePair<string, string> field in formData ?? new Dictionary<string, string>())
					post[field.Key] = field.Value;
				FacebookSettings.Add(s, "shares", post);
				return new JsonObject { ["id"] = FacebookSettings.Text(post, "id") };
			}
			if (!path.Contains('/'))
			{
				JsonNode request = requests.FirstOrDefault(q => FacebookSettings.Text(q, "id") == path);
				if (method == HttpMethod.DELETE && request != null)
				{
					requests.Remove(request);
					return new JsonObject { ["success"] = true };
				}
				JsonNode person = new JsonNode[] { user }.Concat(FacebookSettings.List(s, "friends")).Concat(FacebookSettings.List(s, "invitable_friends"))
					.FirstOrDefault(p => FacebookSettings.Text(p, "id") == path);
				if (method == HttpMethod.GET && person != null)
					return FacebookSettings.Profile(person);
			}
			throw new InvalidOperationException("unsupported graph call: " + method + " /" + path);
		}

		static void Request(string message, string actionType, string objectId, IEnumerable<string> to, string data, string title, FacebookDelegate<IAppRequestResult> callback)
		{
			List<string> ids = to == null ? new List<string>() : to.ToList();
			string requestId = null;
			// No recipient: the user closed the friend selector.
			FacebookResult r = Exchange(true, s => {
				if (ids.Count == 0)
					return null;
				JsonObject user = FacebookSettings.User(s);
				requestId = FacebookSettings.NewId(s);
				foreach (string id in ids)
				{
					JsonNode friend = FacebookSettings.List(s, "friends").Concat(FacebookSettings.List(s, "invitable_friends")).FirstOrDefault(p => FacebookSettings.Text(p, "id") == id);
					JsonObject entry = new JsonObject {
						["id"] = requestId + "_" + id,
						["from"] = new JsonObject { ["id"] = FacebookSettings.Text(user, "id"), ["name"] = FacebookSettings.Text(user, "name") },
						["to"] = new JsonObject { ["id"] = id, ["name"] = FacebookSettings.Text(friend, "name") ?? string.Empty },
						["message"] = message,
						["title"] = title,
						["created_time"] = FacebookSettings.Now()
					};
					if (objectId != null)
						entry["object"] = new JsonObject { ["id"] = objectId };
					if (actionType != null)
						entry["action_type"] = actionType;
					if (!string.IsNullOrEmpty(data))
						entry["data"] = data;
					FacebookSettings.Add(s, "apprequests", entry);
				}
				return new JsonObject { ["request"] = requestId, ["to"] = new JsonArray(ids.Select(i => (JsonNode)i).ToArray()) };
			});
			r.RequestID = requestId;
			r.To = ids;
			if (callback != null)
				callback(r);
		}

		static void Share<T>(string type, Uri link, Uri picture, string title, string description, FacebookDelegate<T> callback) where T : IResult
		{
			FacebookResult r = Exchange(true, s => {
				JsonObject user = FacebookSettings.User(s);
				string id = FacebookSettings.Text(user, "id") + "_" + FacebookSettings.NewId(s);
				FacebookSettings.Add(s, "shares", new JsonObject {
					["id"] = id, ["type"] = type, ["link"] = link == null ? null : link.OriginalString,
					["picture"] = picture == null ? null : picture.OriginalString, ["title"] = title, ["description"] = description,
					["created_time"] = FacebookSettings.Now()
				});
				return new JsonObject { ["postId"] = id, ["didComplete"] = true };
			});
			r.PostId = r.Error == null && !r.Cancelled ? (string)r.ResultDictionary["postId"] : null;
			if (callback != null)
				callback((T)(IResult)r);
		}

		// One exchange with the settings: answer reads (and may change) them and gives the result body, null for a
		// cancel, or throws InvalidOperationException for an error. Changed settings are written back.
		static FacebookResult Exchange(bool needsLogin, Func<JsonObject, JsonObject> answer)
		{
			string error;
			JsonObject s = FacebookSettings.Load(out error);
			if (s == null)
				return FacebookResult.Fail(error);
			if (needsLogin && !IsLoggedIn)
				return FacebookResult.Fail("not logged in");
			string before = s.ToJsonString();
			JsonObject body;
			try
			{
				body = answer(s);
			}
			catch (InvalidOperationException e)
			{
				return FacebookResult.Fail(e.Message);
			}
			if (s.ToJsonString() != before)
				FacebookSettings.Save(s);
			return body == null ? FacebookResult.Cancel() : FacebookResult.Ok(body);
		}
	}
}
