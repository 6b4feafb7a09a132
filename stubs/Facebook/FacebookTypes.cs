// Stand-in for the Facebook SDK for Unity: the delegates, enums, result interfaces and AccessToken the game names.
using System.Collections.Generic;
using UnityEngine;

namespace Facebook.Unity
{
	public delegate void FacebookDelegate<T>(T result) where T : IResult;
	public delegate void InitDelegate();
	public delegate void HideUnityDelegate(bool isUnityShown);

	public enum HttpMethod { GET, POST, DELETE }
	public enum OGActionType { SEND, ASKFOR, TURN }

	public interface IResult
	{
		string Error { get; }
		string RawResult { get; }
		bool Cancelled { get; }
		Dictionary<string, object> ResultDictionary { get; }
	}

	public interface ILoginResult : IResult { AccessToken AccessToken { get; } }
	public interface IGraphResult : IResult { Texture2D Texture { get; } }
	public interface IAppRequestResult : IResult { string RequestID { get; } IEnumerable<string> To { get; } }
	public interface IAppInviteResult : IResult { }
	public interface IShareResult : IResult { string PostId { get; } }
	public interface IPayResult : IResult { }

	// Signed-in user's token; CurrentAccessToken is null while logged out.
	public class AccessToken
	{
		public static AccessToken CurrentAccessToken { get; internal set; }

		public string TokenString { get; private set; }
		public string UserId { get; private set; }
		public IEnumerable<string> Permissions { get; private set; }

		internal AccessToken(string userId, IEnumerable<string> permissions)
		{
			UserId = userId;
			// The token string is built from the user id here, not issued by Facebook as in the
			// SDK.
			TokenString = "standin-token-" + userId;
			Permissions = new List<string>(permissions);
		}
	}
}
