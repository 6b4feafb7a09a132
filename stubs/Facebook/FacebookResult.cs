// Stand-in for the Facebook SDK for Unity: one result object for every callback (login, graph, request, invite, share, pay).
using System.Collections.Generic;
using System.Text.Json.Nodes;
using UnityEngine;

namespace Facebook.Unity
{
	/// <summary>
	/// One class backs every result interface here; the SDK has a separate result class for each
	/// kind of call.
	/// </summary>
	internal class FacebookResult : ILoginResult, IGraphResult, IAppRequestResult, IAppInviteResult, IShareResult, IPayResult
	{
		public string Error { get; private set; }
		public string RawResult { get; private set; }
		public bool Cancelled { get; private set; }
		public Dictionary<string, object> ResultDictionary { get; private set; }
		public AccessToken AccessToken { get; set; }
		public Texture2D Texture { get; set; }
		public string RequestID { get; set; }
		public IEnumerable<string> To { get; set; }
		public string PostId { get; set; }

		public static FacebookResult Ok(JsonObject body)
		{
			FacebookResult r = new FacebookResult();
			r.RawResult = body.ToJsonString(FacebookSettings.Plain);
			r.ResultDictionary = (Dictionary<string, object>)FacebookSettings.ToPlain(body);
			return r;
		}

		public static FacebookResult Fail(string error)
		{
			FacebookResult r = Ok(new JsonObject { ["error"] = new JsonObject { ["message"] = error } });
			r.Error = error;
			return r;
		}

		public static FacebookResult Cancel()
		{
			FacebookResult r = Ok(new JsonObject { ["cancelled"] = true });
			r.Cancelled = true;
			return r;
		}
	}
}
