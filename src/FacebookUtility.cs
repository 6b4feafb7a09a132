using System;
using System.Collections.Generic;
using Facebook.Unity;

/// <summary>
/// Thin wrapper over the Facebook SDK: init, login, the Graph queries the game reads, requests and shares.
/// </summary>
public static class FacebookUtility
{
	// Fields every profile query asks for: NetworkHost reads name and picture.data.url.
	private const string ProfileFields = "?fields=id,name,picture";

	public static void InitSDK(InitDelegate onInit)
	{
		if (FB.IsInitialized)
		{
			if (onInit != null)
				onInit();
		}
		else
		{
			FB.Init(onInit);
		}
	}

	public static void LogInWithDefaultPermission(FacebookDelegate<ILoginResult> callback)
	{
		FB.LogInWithReadPermissions(new List<string>() { "public_profile", "email", "user_friends" }, callback);
	}

	public static void LogInWithPublishPermission(List<string> perms, FacebookDelegate<ILoginResult> callback)
	{
		FB.LogInWithPublishPermissions(perms, callback);
	}

	public static void LogOut()
	{
		FB.LogOut();
	}

	public static void GetBasicSelfInfo(FacebookDelegate<IGraphResult> callback)
	{
		FB.API("/me" + ProfileFields, HttpMethod.GET, callback);
	}

	public static void GetBasicFacebookInfo(string fbId, FacebookDelegate<IGraphResult> callback)
	{
		FB.API("/" + fbId + ProfileFields, HttpMethod.GET, callback);
	}

	public static void GetFriendsInfo(FacebookDelegate<IGraphResult> callback)
	{
		FB.API("/me/friends" + ProfileFields, HttpMethod.GET, callback);
	}

	public static void GetInvitableFriendsInfo(FacebookDelegate<IGraphResult> callback)
	{
		FB.API("/me/invitable_friends" + ProfileFields, HttpMethod.GET, callback);
	}

	public static void InviteFriends(List<string> ids, string title, string message, FacebookDelegate<IAppRequestResult> callback)
	{
		FB.AppRequest(message, ids, null, null, null, string.Empty, title, callback);
	}

	// photoUrl may be a bare image name ("level_pass"), so it is not required to be absolute.
	public static void ShareApp(string title, string msg, string contentUrl, string photoUrl, FacebookDelegate<IShareResult> callback)
	{
		FB.ShareLink(new Uri(contentUrl), title, msg, new Uri(photoUrl, UriKind.RelativeOrAbsolute), callback);
	}

	public static void ShareInformation(string title, string msg, FacebookDelegate<IShareResult> callback)
	{
		FB.ShareLink(null, title, msg, null, callback);
	}

	// A usable answer: present, no error, not cancelled.
	public static bool ResultValid(IResult result)
	{
		return result != null && string.IsNullOrEmpty(result.Error) && !result.Cancelled;
	}
}
