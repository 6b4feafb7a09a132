/*
 * Connects the game to its own server, the Facebook Graph API and a few plain HTTP endpoints, and
 * keeps the player's save in step with the server. Init builds the NetworkManager connection and
 * starts the Facebook SDK. It also marks every server command type as callable except UploadData,
 * and uploads the save if a Facebook id is already stored. Facebook requests increment
 * currentProcesses when issued and their handlers decrement it, so crFacebookProcesses can wait
 * for the whole batch. Server commands pass through SendFetchCmd or SendUploadCmd, which need a
 * UDID, then Send, which checks CmdNeedCallDic. The save goes out through GetCurrentLocalSave,
 * UploadAllUserData and crUpdateAllUserData, and comes back in through OverwriteData.
 */
using MiniJSON;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Purchasing;
using UnityEngine.SceneManagement;
using System;
using Facebook.Unity;
using JsonFx.Json;
using System.Security.Cryptography;
using I2.Loc;
using CitrusFramework;

public class NetworkHost : Singleton<NetworkHost>
{
	/// <summary>
	/// How many level scores are packed into each "LvScore{i}" entry that GetCurrentLocalSave
	/// builds.
	/// </summary>
	public const int LevelsPerField = 10;
	/// <summary>
	/// Base server address handed to NetworkManager.Init; it is computed once, when the class's
	/// static fields are initialised.
	/// </summary>
	private static readonly string Url = ServerSettings.Get("http://192.168.3.83:8686/");
	private const string ShareContentUrl = "https://developers.facebook.com/";
	private const string SharePhotoUrlLevel = "level_pass";
	/// <summary>
	/// Format for the character share image; PostFeed fills in the character index, so character 7
	/// gives "char_7".
	/// </summary>
	private const string SharePhotoUrlChar = "char_{0}";
	private const string AppLinkUrl = "https://share.example/facebook?";
	private const string PreviewImageUrl = "http://i.imgur.com/zkYlB.jpg";
	private const string PackageName = "com.kepler.valtefen";
	public string currentReceiptID;
	/// <summary>
	/// Per-command flag read by Send. A command is only passed to NetworkManager while its flag is
	/// true, and a type with no entry counts as false.
	/// </summary>
	private Dictionary<CmdType, bool> CmdNeedCallDic = new Dictionary<CmdType, bool>();

	private Texture2D ProfilePic;

	public const string staminaID = "YOUR_STAMINA_OBJECT_ID";
	public const string unlockID = "YOUR_UNLOCK_OBJECT_ID";
	/// <summary>
	/// The three pending lists hold the Facebook ids of the latest app request of each kind until
	/// its result arrives, so that a failure can remove exactly those ids from the saved lists.
	/// </summary>
	public List<string> pendingRequestStaminaList = new List<string>();
	public List<string> pendingRequestUnlockList = new List<string>();
	public List<string> pendingGrantStaminaList = new List<string>();

	/// <summary>
	/// Raised by DeleteMessage when bAddStamina is set and lowered when that delete's result
	/// arrives, so it counts stamina deletes still in flight.
	/// </summary>
	public int pendingReceiveStaminaCount;

	public UnityIAPController iapController;

	/// <summary>
	/// Holds the server's copy of the save after an upload is answered with error 6; it stays empty
	/// otherwise and is cleared by ResetRemote.
	/// </summary>
	private string remoteSaving = string.Empty;
	/// <summary>
	/// Hash of the last save the server accepted. UploadAllUserData compares against it to skip
	/// uploads of unchanged data.
	/// </summary>
	private string currentMD5 = string.Empty;
	/// <summary>
	/// pendingWorld and currentPlace carry the caller's intent through the asynchronous login so
	/// that HandleFBLoginResult can resume the right flow. Both are reset after every login result.
	/// </summary>
	private int pendingWorld = -1;
	private FacebookLogInPlace currentPlace;
	private string currentShareFriendName = string.Empty;
	/// <summary>
	/// Count of outstanding requests started by FacebookProcesses and crFetchFriendsProgress;
	/// crFacebookProcesses waits for it to reach zero.
	/// </summary>
	public int currentProcesses;
	private FacebookShareMode currentShareMode;
	/// <summary>
	/// currentShareMode is cleared by ResetShareData as soon as PostFeed issues its request, so
	/// lastShareMode keeps the mode for HandleShareResult, which runs later.
	/// </summary>
	private FacebookShareMode lastShareMode;
	private int currentShareCharacter;
	private int currentShareLevel;

	public NetworkHost()
	{
	}

	// Use this for initialization
	void Awake()
	{

	}

	/// <summary>
	/// Does nothing once NetworkManager reports InitOk, so repeated calls do not re-register
	/// handlers or add duplicate dictionary keys.
	/// </summary>
	public void Init()
	{
		if (!NetworkManager.Instance.InitOk)
		{
			NetworkManager.Instance.Init(Url, new HandlerFactory(new ProtocolFactoryBase()), this);

			// Runs once the SDK is ready. A Facebook session with no stored user id is logged out;
			// a session with a stored id refreshes friends, requests and permissions.
			FacebookUtility.InitSDK(() => {
				FB.ActivateApp();
				GameDebug.Log("Facebook inited");
				string userID = UserStatusManager.Instance.GetCurrentUserFBId();
				if (FB.IsLoggedIn)
				{
					if (string.IsNullOrEmpty(userID))
					{
						LogoutFB();
					}
					else
					{
						FacebookProcesses();
					}
				}
			});
				
			// The dictionary is cleared before filling because Dictionary.Add throws on a key that
			// already exists.
			CmdNeedCallDic.Clear();
			// The integers 0 through 33 are cast to CmdType and each is enabled.
			for (int i = 0; i < 34; ++i)
			{
				CmdNeedCallDic.Add((CmdType)i, true);
			}
			// UploadData starts disabled, so UploadData() sends nothing until
			// StartNeedCallCmd(CmdType.UploadData) is called.
			EndNeedCallCmd(CmdType.UploadData);

			iapController = new UnityIAPController();

			Singleton<RankUtility>.Instance.Init();

			GameDebug.Log("NetworkHost inited");

			// A Facebook id kept from an earlier session means the local save can be pushed
			// straight away.
			string uid = UserStatusManager.Instance.GetCurrentUserFBId();
			if (!string.IsNullOrEmpty(uid))
			{
				UploadAllUserData();
			}
		}
	}

	// Use this for initialization
	void Start()
	{

	}

	/// <summary>
	/// Starts five Graph requests at once. Each one increments currentProcesses and its handler
	/// decrements it, whatever the result.
	/// </summary>
	public void FacebookProcesses()
	{
		SyncFacebookFriends();
		GetInvitableFriends();
		GetSelfInformation();
		FacebookReadRequests();
		GetAppPermission();
	}

	/// <summary>
	/// Blocks input until every request from FacebookProcesses, including the friend-progress
	/// download, has finished. It then continues the action that needed the login, chosen by place;
	/// worldIndex is only used for AskForUnlock.
	/// </summary>
	public IEnumerator crFacebookProcesses(FacebookLogInPlace place, int worldIndex)
	{
		CitrusEventManager.instance.Raise(new BlockUserInput(true));

		FacebookProcesses();
		// Checked once per frame. The counter only returns to zero after the last handler, and any
		// coroutine those handlers start, has decremented it.
		while (currentProcesses > 0)
		{
			yield return null;
		}

		CitrusEventManager.instance.Raise(new BlockUserInput(false));

		// A handler such as HandleFBGetSelfInformation may log out on failure, so the login state
		// is checked again before the follow-up action.
		if (!FB.IsLoggedIn)
		{
			CitrusEventManager.instance.Raise(new ShowMessageEvent("Internet_Unconnect_Des"));
			yield break;
		}

		if (place == FacebookLogInPlace.AskForStamina)
		{
			CitrusEventManager.instance.Raise(new ShowAskForStaminaEvent());
			yield break;
		}

		if (place == FacebookLogInPlace.AskForUnlock)
		{
			GameMenuMain.Instance.ShowFriendHelpView(UIFriendHelpView.FriendHelpMode.AskForUnlockWorld, worldIndex);
			yield break;
		}

		if (place == FacebookLogInPlace.SendStamina)
		{
			CitrusEventManager.instance.Raise(new ShowSendStaminaEvent());
			yield break;
		}

		if (place == FacebookLogInPlace.Share)
		{
			TryToPostFeed();
			yield break;
		}
	}

	// Update is called once per frame
	void Update()
	{
		NetworkManager.Instance.Update();
	}

	/// <summary>
	/// Handles the SDK login callback. A valid result carrying an access token stores the user id
	/// and uploads the save. It then runs either a plain refresh or the pending flow held in
	/// currentPlace and pendingWorld.
	/// </summary>
	private void HandleFBLoginResult(ILoginResult result)
	{
		if (FacebookUtility.ResultValid(result) && result.AccessToken != null)
		{
			GameDebug.Log("Network", string.Empty, "Login Success Response");
			UserStatusManager.Instance.SetCurrentUserFBId(result.AccessToken.UserId);
			UploadAllUserData();

			CitrusEventManager.instance.Raise(new FacebookLogInEvent());
			if (currentPlace == FacebookLogInPlace.None)
			{
				FacebookProcesses();
			}
			else
			{
				// pendingWorld is passed by value here, so resetting it at the end of this method
				// does not affect the coroutine.
				StartCoroutine(crFacebookProcesses(currentPlace, pendingWorld));
			}

			// The Facebook reward is granted only while GetFacebookReward still returns 0.
			if (UserStatusManager.Instance.GetFacebookReward() == 0)
			{
				UserStatusManager.Instance.ProcessFacebookReward();
			}
		}
		else
		{
			GameDebug.Log("Network", string.Empty, "Login Fail Response:\n" + result.RawResult);

			// A failed login during sharing still raises ShareFinishedEvent so that the share UI
			// can close.
			if (currentPlace == FacebookLogInPlace.Share)
			{ 
				CitrusEventManager.instance.Raise(new ShareFinishedEvent(currentShareMode));
			}
		}

		// Reset on both success and failure, so a later login without arguments does not repeat an
		// old flow.
		currentPlace = FacebookLogInPlace.None;
		pendingWorld = -1;
	}

	/// <summary>
	/// place and worldIndex are stored before the SDK call because they are only read again in
	/// HandleFBLoginResult.
	/// </summary>
	public void LoginWithFB(FacebookLogInPlace place = FacebookLogInPlace.None, int worldIndex = -1)
	{
		GameDebug.Log("FB", string.Empty, "Login");
		currentPlace = place;
		pendingWorld = worldIndex;
		FacebookUtility.LogInWithDefaultPermission(HandleFBLoginResult);
	}

	/// <summary>
	/// Besides the SDK logout, this clears every cached friend, request and progress list and
	/// raises events so the UI can redraw.
	/// </summary>
	public void LogoutFB()
	{
		GameDebug.Log("FB", string.Empty, "LogOut");
		FacebookUtility.LogOut();

		UserSocialManager.Instance.SocialSave.CurrentFriendList.Clear();
		UserSocialManager.Instance.SocialSave.CurrentFriendDictionary.Clear();
		UserSocialManager.Instance.SocialSave.PendingFriendList.Clear();
		UserSocialManager.Instance.SocialSave.RequestsList.Clear();
		UserSocialManager.Instance.SocialSave.FriendProgress.Clear();

		CitrusEventManager.instance.Raise(new FacebookLogOutEvent());
		CitrusEventManager.instance.Raise(new UpdateMailEvent());
		CitrusEventManager.instance.Raise(new RefreshFriendIcon());
	}

	private void HandleFBGetSelfInformation(IGraphResult result)
	{
		// Decremented before the result is checked, so crFacebookProcesses stops waiting even when
		// the request fails.
		--currentProcesses;
		if (FacebookUtility.ResultValid(result))
		{
			GameDebug.Log("Network", string.Empty, "Self facebook information is:\n" + result.RawResult);
			// set user name
			string currentName = UserStatusManager.Instance.GetName();
			// The "name" field is cast with as, so a missing-type value becomes null; SetName is
			// only called when the value differs from the stored name.
			string newName = (result.ResultDictionary["name"] as string);
			if (currentName != newName)
			{
				UserStatusManager.Instance.SetName(newName);
			}

			// set portrait
			string imgURL = GetImageURL(result);
			UserStatusManager.Instance.SetIconUrl(imgURL);
			// The rank coroutine runs on the RankUtility singleton only while GetUpdateRankInfo
			// returns 0.
			if (UserStatusManager.Instance.GetUpdateRankInfo() == 0)
			{
				Singleton<RankUtility>.Instance.StartCoroutine(Singleton<RankUtility>.Instance.crSetUserInfo());
			}
			// The icon URL is part of GetCurrentLocalSave, so the save is uploaded again; the MD5
			// check in UploadAllUserData drops the upload if nothing changed.
			UploadAllUserData();

			// isSelf is true so that SaveTexture raises UpdateSelfImageEvent once the picture is
			// available.
			StartCoroutine(UpdateImage(imgURL, null, true));
		}
		else
		{
			// A failed self-information request logs the player out of Facebook and clears the
			// cached social data.
			LogoutFB();
		}
	}

	public void GetSelfInformation()
	{
		++currentProcesses;
		FacebookUtility.GetBasicSelfInfo(HandleFBGetSelfInformation);
	}

	/// <summary>
	/// Binding needs both a game uid and a Facebook id; if either is missing it only logs a message
	/// and returns.
	/// </summary>
	public void BindToFBAccount()
	{
		if (!UserStatusManager.Instance.UidExsits())
		{
			GameDebug.Log("FB", string.Empty, "Cannot bind FB account. No valid uid.");
			return;
		}

		if (SocialUtility.FaccbookIdExsits())
		{
			GameDebug.Log("FB", string.Empty, "Start bind FB account.");
			LinkToSocial();
		}
		else
		{
			GameDebug.Log("FB", string.Empty, "Cannot bind FB account. No valid FB token.");
			return;
		}
	}

	/// <summary>
	/// Shows the fetched profile picture on the first Image under this object, using a centred
	/// pivot. It sends the portrait to the server only when the texture differs from the previous
	/// one.
	/// </summary>
	private void HandleFBProfilePicResult(IGraphResult result)
	{
		if (FacebookUtility.ResultValid(result) && result.Texture != null)
		{
			GameDebug.Log("Network", string.Empty, "Login Success Response:\n" + result.RawResult);
			Texture2D oldPic = ProfilePic;
			ProfilePic = result.Texture;
			if (ProfilePic != null)
			{
				Image image = this.GetComponentInChildren<Image>();
				image.sprite = Sprite.Create(ProfilePic, new Rect(new Vector2(0, 0), new Vector2(ProfilePic.width, ProfilePic.height)), Vector2.one / 2);

				if (!UIUtilityManager.IsSamePicture(oldPic, ProfilePic))
				{
					// The icon is stored as JPG bytes before ChangePortrait is sent.
					UserStatusManager.Instance.SetIcon(new List<byte>(ProfilePic.EncodeToJPG()));
					// The flag is set first so that Send does not drop the ChangePortrait command.
					StartNeedCallCmd(CmdType.ChangePortrait);
					ChangePortrait();
				}
			}
		}
	}

	public void GetImage()
	{
		FB.API("/me/picture", HttpMethod.GET, HandleFBProfilePicResult);
	}

	public void GetFacebookInfo(string facebookID, FacebookDelegate<IGraphResult> result)
	{
		FacebookUtility.GetBasicFacebookInfo(facebookID, result);
	}

	private void HandleFBFriendsListResult(IGraphResult result)
	{
		// Both friend caches are cleared even when the request fails, so a failed refresh leaves
		// empty lists rather than stale ones.
		--currentProcesses;
		UserSocialManager.Instance.SocialSave.CurrentFriendList.Clear();
		UserSocialManager.Instance.SocialSave.CurrentFriendDictionary.Clear();

		if (FacebookUtility.ResultValid(result))
		{
			GameDebug.Log("Network", string.Empty, "Current FriendList:\n" + result.RawResult);

			// The "data" array replaces the list, and each entry is then indexed by its "id" for
			// lookup by Facebook id.
			UserSocialManager.Instance.SocialSave.CurrentFriendList = (result.ResultDictionary["data"]) as List<object>;
			for (int i = 0; i < UserSocialManager.Instance.SocialSave.CurrentFriendList.Count; ++i)
			{
				object friendObj = UserSocialManager.Instance.SocialSave.CurrentFriendList[i];
				Dictionary<string, object> friend = friendObj as Dictionary<string, object>;
				string id = friend["id"] as string;
				UserSocialManager.Instance.SocialSave.CurrentFriendDictionary.Add(id, friendObj);
			}

			// The coroutine's first statement increments currentProcesses before its first yield.
			// Because this handler decrements first and then starts it in the same call, the
			// counter cannot be seen at zero in between.
			StartCoroutine(crFetchFriendsProgress());
		}
	}

	public void SyncFacebookFriends()
	{
		++currentProcesses;
		FacebookUtility.GetFriendsInfo(HandleFBFriendsListResult);
	}

	private void HandleInvitableFriendsResult(IGraphResult result)
	{
		--currentProcesses;
		UserSocialManager.Instance.SocialSave.PendingFriendList.Clear();

		if (FacebookUtility.ResultValid(result))
		{
			GameDebug.Log("Network", string.Empty, "Invitable FriendList:\n" + result.RawResult);
			UserSocialManager.Instance.SocialSave.PendingFriendList = (result.ResultDictionary["data"]) as List<object>;
		}
	}

	public void GetInvitableFriends()
	{
		++currentProcesses;
		FacebookUtility.GetInvitableFriendsInfo(HandleInvitableFriendsResult);
	}

	/// <summary>
	/// Posts the ids of up to 50 Facebook friends as JSON and reads back each friend's highest
	/// cleared level. It rebuilds FriendProgress as a map from level to friend id, then asks friend
	/// icons to refresh.
	/// </summary>
	IEnumerator crFetchFriendsProgress()
	{
		++currentProcesses;
		// This local Url hides the static field of the same name for the rest of the coroutine.
		string Url = ServerSettings.Get("https://game.example:8443/get_friend_brief");
		Dictionary<string, object> dic = new Dictionary<string, object>();
		// GetUDID gives the Facebook id when one is stored, and the device identifier otherwise.
		string udid = GetUDID();
		string projectName = "Kepler";
		string token = string.Empty;
		Dictionary<string, object> info = new Dictionary<string, object>();
		info.Add("UDID", udid);
		dic.Add("ProjectName", projectName);
		dic.Add("Token", token);
		dic.Add("UInfo", info);

		List<string> ids = new List<string>();
		// Only the first 50 entries of CurrentFriendList are sent; with 70 friends, friends 51 to
		// 70 get no progress data.
		for (int i = 0; i < UserSocialManager.Instance.SocialSave.CurrentFriendList.Count && ids.Count < 50; ++i)
		{
			object friendObj = UserSocialManager.Instance.SocialSave.CurrentFriendList[i];
			string id = (friendObj as Dictionary<string, object>)["id"] as string;
			ids.Add(id);
		}
		dic.Add("IdArray", ids);

		string jsonStr = Json.Serialize(dic);
		GameDebug.Log(jsonStr);
		Dictionary<string, string> headers = new Dictionary<string, string>();
		headers.Add("Content-Type", "application/json");
		WWW www = new WWW(Url, UTF8Encoding.UTF8.GetBytes(jsonStr), headers);

		// The loop ends when the request finishes or reports an error.
		while (!www.isDone && string.IsNullOrEmpty(www.error))
		{
			yield return null;
		}

		if (string.IsNullOrEmpty(www.error))
		{
			GameDebug.Log(www.text);
			JSONObject json = new JSONObject(www.text, -2, false, false);
			// Only an "error" value of 0 replaces FriendProgress; any other code leaves the
			// previous map in place.
			int error = (int)json.GetField("error").n;
			if (error == 0)
			{
				UserSocialManager.Instance.SocialSave.FriendProgress.Clear();
				List<JSONObject> jobjs = json.GetField("data").list;
				for (int i = 0; i < jobjs.Count; ++i)
				{
					JSONObject obj = jobjs[i];
					string id = obj.GetField("UDID").str;
					int progress = (int)obj.GetField("MaxLevel").n;
					// FriendProgress is keyed by level, so only the first friend listed at each
					// level is kept. If two friends both have MaxLevel 12, only the earlier one is
					// stored.
					if (!UserSocialManager.Instance.SocialSave.FriendProgress.ContainsKey(progress))
					{
						UserSocialManager.Instance.SocialSave.FriendProgress.Add(progress, id);
					}
				}
				CitrusEventManager.instance.Raise(new RefreshFriendIcon());
			}
		}
		else
		{
			GameDebug.Log(www.error);
		}

		// Reached after both the success and the error branch, which balances the increment at the
		// start.
		--currentProcesses;
	}

	/// <summary>
	/// Only logs the result, sorting it as null, error, cancelled, success with each key, or empty.
	/// </summary>
	private void HandleFBResult(IResult result)
	{
		if (result == null)
		{
			GameDebug.Log("Network", string.Empty, "Null Response\n");
			return;
		}

		// Some platforms return the empty string instead of null.
		if (!string.IsNullOrEmpty(result.Error))
		{
			GameDebug.Log("Network", string.Empty, "Error Response:\n" + result.Error);
		}
		else if (result.Cancelled)
		{
			GameDebug.Log("Network", string.Empty, "Cancelled Response:\n" + result.RawResult);
		}
		else if (!string.IsNullOrEmpty(result.RawResult))
		{
			GameDebug.Log("Network", string.Empty, "Success Response:\n" + result.RawResult);
			foreach (string key in result.ResultDictionary.Keys)
			{
				GameDebug.Log("Network", string.Empty, key + ": " + result.ResultDictionary[key]);
			}
		}
		else
		{
			GameDebug.Log("Network", string.Empty, "Empty Response\n");
		}
	}

    public void ShareApp()
    {
        // SharePhotoUrlLevel is passed in the slot next to the content URL.
        FacebookUtility.ShareApp("An interesting game!", "Look I'm sharing a link", ShareContentUrl, SharePhotoUrlLevel, HandleFBResult);
    }

    /// <summary>
    /// A valid result records one analytics share event for the mode captured in lastShareMode.
    /// That mode is cleared afterwards whatever the result.
    /// </summary>
    private void HandleShareResult(IResult result)
    {
        if (FacebookUtility.ResultValid(result))
        {
            if (lastShareMode == FacebookShareMode.PassLevel)
            {
                Singleton<BIUtility>.Instance.ShareContent("share_levels_f");
            }
            else if (lastShareMode == FacebookShareMode.PassFriend)
            {
                Singleton<BIUtility>.Instance.ShareContent("share_friends_beaten_f");
            }
            else if (lastShareMode == FacebookShareMode.GetCharacter)
            {
                Singleton<BIUtility>.Instance.ShareContent("share_outfits_f");
            }
        }

        lastShareMode = FacebookShareMode.None;
    }

	/// <summary>
	/// Builds the link for the feed post from the current share state. For GetCharacter the link
	/// carries the localised character name and a "char_N" image. For PassFriend it carries the
	/// level and friend name, and for any other mode only the level. Level 15 in the default case
	/// gives the query level=15&amp;image=level_pass. Every value is escaped with
	/// Uri.EscapeDataString.
	/// </summary>
	public void PostFeed()
	{
		Dictionary<string, string> data = new Dictionary<string, string>();
		string linkObjectUrlStr = string.Empty;
		string linkImgUrlStr = string.Empty;
		if (currentShareMode == FacebookShareMode.GetCharacter)
		{
			GameDataCharacterAlly charData = GameSkillManager.Instance.LoadAlly(currentShareCharacter);
			string charName = ScriptLocalization.Get(charData.Name);
			linkImgUrlStr = string.Format(SharePhotoUrlChar, currentShareCharacter);
			linkObjectUrlStr = "https://share.example/facebook?cha=" + Uri.EscapeDataString(charName) + "&image=" + Uri.EscapeDataString(linkImgUrlStr);
		}
		else if (currentShareMode == FacebookShareMode.PassFriend)
		{
			linkImgUrlStr = SharePhotoUrlLevel;
			linkObjectUrlStr = "https://share.example/facebook?level=" + Uri.EscapeDataString(currentShareLevel.ToString()) + "&name=" + Uri.EscapeDataString(currentShareFriendName) + "&image=" + Uri.EscapeDataString(linkImgUrlStr);
		}
		else
		{
			linkImgUrlStr = SharePhotoUrlLevel;
			linkObjectUrlStr = "https://share.example/facebook?level=" + Uri.EscapeDataString(currentShareLevel.ToString()) + "&image=" + Uri.EscapeDataString(linkImgUrlStr);
		}
		GameDebug.Log("Link url is " + linkObjectUrlStr);
		data.Add("link", linkObjectUrlStr);

        // The mode is copied before ResetShareData clears currentShareMode, because
        // HandleShareResult reads it when the response arrives.
        lastShareMode = currentShareMode;
        FB.API("/me/feed", HttpMethod.POST, HandleShareResult, data);

        ResetShareData();
		// ShareFinishedEvent is raised as soon as the request is issued, before its result is
		// known.
		CitrusEventManager.instance.Raise(new ShareFinishedEvent(lastShareMode));
	}

	/// <summary>
	/// A granted publish permission is remembered and the post goes ahead; any other result ends
	/// the share with ShareFinishedEvent.
	/// </summary>
	private void HandleWritePermission(ILoginResult result)
	{
		if (FacebookUtility.ResultValid(result) && result.AccessToken != null)
		{
			UserSocialManager.Instance.SocialSave.bHavePublishPermission = true;
			PostFeed();
		}
		else
		{
			CitrusEventManager.instance.Raise(new ShareFinishedEvent(currentShareMode));
		}
	}

	public void GetPublishPermission()
	{
		List<string> perms;
		perms = new List<string>()
		{
			"publish_actions"
		};

		FacebookUtility.LogInWithPublishPermission(perms, HandleWritePermission);
	}

	/// <summary>
	/// Asks for the publish permission first unless an earlier grant or HandlePermissions has
	/// already recorded it.
	/// </summary>
	public void TryToPostFeed()
	{
		if (UserSocialManager.Instance.SocialSave.bHavePublishPermission)
		{
			PostFeed();
		}
		else
		{
			GetPublishPermission();
		}
	}

	/// <summary>
	/// The share parameters are stored before anything else because the login path reaches PostFeed
	/// later, through HandleFBLoginResult, crFacebookProcesses and TryToPostFeed.
	/// </summary>
	public void TryToShare(FacebookShareMode mode = FacebookShareMode.None, int shareLevel = 0, int shareChar = 0, string friendName = "")
	{
		this.currentShareMode = mode;
		this.currentShareLevel = shareLevel;
		this.currentShareCharacter = shareChar;
		this.currentShareFriendName = friendName;
		if (!FB.IsLoggedIn)
		{
			LoginWithFB(FacebookLogInPlace.Share);
		}
		else
		{
			TryToPostFeed();
		}
	}

    /// <summary>
    /// Clears the share state so a later share without arguments starts from the defaults.
    /// </summary>
    private void ResetShareData()
    {
        currentShareMode = FacebookShareMode.None;
        currentShareLevel = 0;
        currentShareCharacter = 0;
        currentShareFriendName = string.Empty;
    }

	public void InviteFriends()
	{
		FB.Mobile.AppInvite(new Uri(AppLinkUrl), new Uri(PreviewImageUrl), HandleFBResult);
	}

	/// <summary>
	/// The help view is closed first, so it closes even for a null result.
	/// </summary>
	private void HandleInviteFriend(IAppRequestResult result)
	{
		CitrusEventManager.instance.Raise(new HelpViewCloseEvent());

		if (result == null) {
			GameDebug.Log("Network", string.Empty, "Null Response\n");
			return;
		}

		// Some platforms return the empty string instead of null.
		if (!string.IsNullOrEmpty(result.Error)) {
			GameDebug.Log("Network", string.Empty, "Error Response:\n" + result.Error);
		} else if (result.Cancelled) {
			GameDebug.Log("Network", string.Empty, "Cancelled Response:\n" + result.RawResult);
		} else if (!string.IsNullOrEmpty (result.RawResult)) {
			GameDebug.Log("Network", string.Empty, "Success Response:\n" + result.RawResult);
			foreach (string key in result.ResultDictionary.Keys) {
				GameDebug.Log("Network", string.Empty, key + ": " + result.ResultDictionary[key]);
			}
		} else {
			GameDebug.Log("Network", string.Empty, "Empty Response\n");
		}

	}

	public void InviteFriends(List<string> selected)
	{
		FacebookUtility.InviteFriends(selected, ScriptLocalization.Get("Invite_Friend_Title"), ScriptLocalization.Get("Invite_Friend_Desc2"), HandleInviteFriend);
	}

	public void SendGainStamina()
	{
		// Both ShareInformation helpers below only log the outcome through HandleFBResult.
		FacebookUtility.ShareInformation("Gained stamina!", "I send you a stamina!", HandleFBResult);
	}

	public void SendUnlockLevel()
	{
		FacebookUtility.ShareInformation("A level unlocked!", "I agree to unlock the level! Enjoy it!", HandleFBResult);
	}

	public void GotoTestScene()
	{
		SceneManager.LoadSceneAsync("MainMenu");
	}

	/// <summary>
	/// Puts the picture at a URL on an optional Image, caching downloaded textures by URL in
	/// imageDic. A cache hit needs no download. Sprites here use a bottom-left pivot.
	/// </summary>
	public IEnumerator UpdateImage(string picture, Image imageToUpdate, bool isSelf = false, string FacebookID = "")
    {
		Dictionary<string, Texture2D> imageDic = UserSocialManager.Instance.SocialSave.imageDic;
		if (imageDic.ContainsKey(picture))
		{
			Texture2D picTexture = imageDic[picture];
			if (imageToUpdate != null)
			{
				imageToUpdate.sprite = Sprite.Create(picTexture, new Rect(0, 0, picTexture.width, picTexture.height), new Vector2(0, 0));
			}
			SaveTexture(picTexture, isSelf, FacebookID);
		}
		else
		{
	        WWW www = new WWW(picture);
	        // Yielding the WWW object suspends the coroutine until the download completes or
	        // fails; a failed download leaves the image as it was.
	        yield return www;

	        if (string.IsNullOrEmpty(www.error))
	        {
				if (imageToUpdate != null)
				{
					imageToUpdate.sprite = Sprite.Create(www.texture, new Rect(0, 0, www.texture.width, www.texture.height), new Vector2(0, 0));
				}
				// Checked again because another UpdateImage for the same URL may have filled the
				// cache during the download, and Add throws on an existing key.
				if (!imageDic.ContainsKey(picture))
				{
					imageDic.Add(picture, www.texture);
				}
				SaveTexture(www.texture, isSelf, FacebookID);
	        }
		}
    }

	/// <summary>
	/// Raises UpdateSelfImageEvent when the picture belongs to the player.
	/// </summary>
	private void SaveTexture(Texture2D texture, bool isSelf, string FacebookID)
	{
		if (isSelf)
		{
			CitrusEventManager.instance.Raise(new UpdateSelfImageEvent());
		}
	}

	/// <summary>
	/// Returns null until UpdateImage has cached the texture for the player's stored icon URL.
	/// </summary>
	public Texture2D GetSelfImageTexture()
	{
		Texture2D texture = null;
		Dictionary<string, Texture2D> imageDic = UserSocialManager.Instance.SocialSave.imageDic;
		string imgURL = UserStatusManager.Instance.GetIconUrl();
		if (imageDic.ContainsKey(imgURL))
		{
			texture = imageDic[imgURL];
		}
		return texture;
	}

	/// <summary>
	/// Reads picture.data.url from a Graph result. A missing key throws KeyNotFoundException, and a
	/// value of another type becomes null through the as casts.
	/// </summary>
	public string GetImageURL(IGraphResult facebookResult)
	{
		Dictionary<string, object> facebookResultDic = facebookResult.ResultDictionary;
		Dictionary<string, object> pictureObject = facebookResultDic["picture"] as Dictionary<string, object>;
		Dictionary<string, object> data = pictureObject["data"] as Dictionary<string, object>;
		string url = data["url"] as string;
		return url;
	}

	/// <summary>
	/// Fetch commands need a non-empty UDID, except FetchUDID, which may go out without one.
	/// </summary>
	private void SendFetchCmd(FetchCmd cmd, CmdType type)
	{
		if (!string.IsNullOrEmpty(cmd.UDID) || type == CmdType.FetchUDID)
		{
			Send(cmd, type);
		}
	}

	/// <summary>
	/// Upload commands are sent only with a non-empty UDID, with no exceptions.
	/// </summary>
	private void SendUploadCmd(UploadCmd cmd, CmdType type)
	{
		if (!string.IsNullOrEmpty(cmd.UDID))
		{
			Send(cmd, type);
		}
	}

	/// <summary>
	/// Last gate before the network: the command is sent only while its CmdNeedCallDic flag is
	/// true.
	/// </summary>
	private void Send(ProtocolMessage cmd, CmdType type)
	{
		if (IsNeedCallingCmd(type))
		{
			NetworkManager.Instance.Send(cmd);
		}
	}

	/// <summary>
	/// Uses the indexer, so a type missing from the dictionary is added rather than rejected; the
	/// same holds for EndNeedCallCmd.
	/// </summary>
	public void StartNeedCallCmd(CmdType type)
	{
		CmdNeedCallDic[type] = true;
	}

	public bool IsNeedCallingCmd(CmdType type)
	{
		if (!CmdNeedCallDic.ContainsKey(type))
			return false;
		return CmdNeedCallDic[type];
	}

	public void EndNeedCallCmd(CmdType type)
	{
		CmdNeedCallDic[type] = false;
	}

	public void FetchUDID()
	{
		FetchUDIDCmd cmd = new FetchUDIDCmd();
		cmd.DID = UserStatusManager.Instance.GetDeviceID();
		// Counts stars from level 0 up to GetLevelCount.
		cmd.TotalStar = UserDataManager.Instance.LevelDataSave.GetLevelStarCount(0, GameLevelManager.Instance.GetLevelCount());
		cmd.Progress = UserStatusManager.Instance.GetClearedLevel();
		cmd.IconData = string.Empty;

		SendFetchCmd(cmd, CmdType.FetchUDID);
	}

	public void FetchDID()
	{
		FetchDIDCmd cmd = new FetchDIDCmd();

		SendFetchCmd(cmd, CmdType.FetchDID);
	}

	public void FetchUserInfo()
	{
		FetchUserInfoCmd cmd = new FetchUserInfoCmd();

		SendFetchCmd(cmd, CmdType.FetchUserInfo);
	}

	public void FetchServerTime()
	{
		FetchServerTimeCmd cmd = new FetchServerTimeCmd();

		SendFetchCmd(cmd, CmdType.FetchServerTime);
	}

	public void ChangePortrait()
	{
		ChangePortraitCmd cmd = new ChangePortraitCmd();

		SendUploadCmd(cmd, CmdType.ChangePortrait);
	}

	public void ChangeName(string newName)
	{
		ChangeNameCmd cmd = new ChangeNameCmd();
		cmd.NewName = newName;

		SendUploadCmd(cmd, CmdType.ChangeName);
	}

	public void LinkToSocial()
	{
		LinkToSocialCmd cmd = new LinkToSocialCmd();
		cmd.SocialId = SocialUtility.FacebookId();
		cmd.SocialType = "facebook";

		SendUploadCmd(cmd, CmdType.LinkToSocial);
	}

	public void LinkFromSocial()
	{
		LinkFromSocialCmd cmd = new LinkFromSocialCmd();
		cmd.SocialId = SocialUtility.FacebookId();
		cmd.SocialType = "facebook";

		SendFetchCmd(cmd, CmdType.LinkFromSocial);
	}

	public void UploadData()
	{
		UploadAllUserDatasCmd cmd = new UploadAllUserDatasCmd();

		SendUploadCmd(cmd, CmdType.UploadData);
	}

	public void FetchData()
	{
		FetchAllUserDatasCmd cmd = new FetchAllUserDatasCmd();

		SendFetchCmd(cmd, CmdType.FetchData);
	}

	/// <summary>
	/// The friend is marked as Request locally right after the send call, without waiting for a
	/// server reply; ConfirmAddFriend does the same with Confirm.
	/// </summary>
	public void AddFriend(string friendUDID)
	{
		AddFriendCmd cmd = new AddFriendCmd();
		cmd.FriendUDID = friendUDID;

		SendUploadCmd(cmd, CmdType.AddFriend);
		UserSocialManager.Instance.SocialSave.SetRequestFriends(cmd.FriendUDID, MessageData.MState.Request);
	}

	public void ConfirmAddFriend(string friendUDID)
	{
		ConfirmAddFriendCmd cmd = new ConfirmAddFriendCmd();
		cmd.FriendUDID = friendUDID;

		SendUploadCmd(cmd, CmdType.ConfirmAddFriend);
		UserSocialManager.Instance.SocialSave.SetRequestFriends(cmd.FriendUDID, MessageData.MState.Confirm);
	}

	public void AddFacebookFriend(List<string> friendFacebookID)
	{
		AddFacebookFriendCmd cmd = new AddFacebookFriendCmd();
		cmd.FriendFacebookID = friendFacebookID;

		SendUploadCmd(cmd, CmdType.AddFacebookFriend);
	}

	public void DelFriend(string friendUDID)
	{
		DelFriendCmd cmd = new DelFriendCmd();
		cmd.FriendUDID = friendUDID;

		SendUploadCmd(cmd, CmdType.DelFriend);
		// The friend is removed locally at the same moment the delete command is handed to the
		// send path.
		UserSocialManager.Instance.SocialSave.DelFriend(cmd.FriendUDID);
	}

	public void FetchFriends(List<string> friendUDIDs)
	{
		FetchFriendsCmd cmd = new FetchFriendsCmd();
		cmd.FriendUDIDs = friendUDIDs;

		SendFetchCmd(cmd, CmdType.FetchFriends);
	}

	public void FetchUserDetails(List<string> userUDIDs)
	{
		FetchUserDetailsCmd cmd = new FetchUserDetailsCmd();
		cmd.UserUDIDs = userUDIDs;

		SendFetchCmd(cmd, CmdType.FetchUserDetails);
	}

	public void FetchRecommendFriends()
	{
		FetchRecommendFriendsCmd cmd = new FetchRecommendFriendsCmd();

		SendFetchCmd(cmd, CmdType.FetchRecommendFriends);
	}

	public void FetchSocialInfos()
	{
		FetchSocialInfosCmd cmd = new FetchSocialInfosCmd();

		SendFetchCmd(cmd, CmdType.FetchSocialInfos);
	}

	public void DelSocialInfos()
	{
		DelSocialInfosCmd cmd = new DelSocialInfosCmd();

		SendUploadCmd(cmd, CmdType.DelSocialInfos);
	}

	public void RequestStamina(string friendUDID)
	{
		RequestStaminaCmd cmd = new RequestStaminaCmd();
		cmd.FriendUDID = friendUDID;

		SendUploadCmd(cmd, CmdType.RequestStamina);
	}

	public void ConfirmRequestStamina(string friendUDID)
	{
		ConfirmRequestStaminaCmd cmd = new ConfirmRequestStaminaCmd();
		cmd.FriendUDID = friendUDID;

		SendUploadCmd(cmd, CmdType.ConfirmRequestStamina);
	}

	public void IgnoreRequestStamina(string friendUDID)
	{
		IgnoreRequestStaminaCmd cmd = new IgnoreRequestStaminaCmd();
		cmd.FriendUDID = friendUDID;

		SendUploadCmd(cmd, CmdType.IgnoreRequestStamina);
	}

	public void UnlockLevel(string friendUDID, int levelId)
	{
		UnlockLevelCmd cmd = new UnlockLevelCmd();
		cmd.FriendUDID = friendUDID;
		cmd.LevelId = levelId;
		SendUploadCmd(cmd, CmdType.UnlockLevel);
	}

	public void ConfirmUnlockLevel(string friendUDID, int levelId)
	{
		ConfirmUnlockLevelCmd cmd = new ConfirmUnlockLevelCmd();
		cmd.FriendUDID = friendUDID;
		cmd.LevelId = levelId;
		SendUploadCmd(cmd, CmdType.ConfirmUnlockLevel);
	}

	public void FetchNotice()
	{
		FetchNoticeCmd cmd = new FetchNoticeCmd();
		cmd.Version = UserStatusManager.Instance.GetVersion();
		cmd.Progress = UserStatusManager.Instance.GetClearedLevel();
		cmd.Lang = UserDataManager.Instance.ProfilesSave.Lang;
		// The last notice id goes as a string, taken from the saved social data.
		cmd.LastNoticeID = UserSocialManager.Instance.SocialSave.GetNoticeID().ToString();

		SendFetchCmd(cmd, CmdType.FetchNotice);
	}

	public void UpdateScore(int levelId, int score)
	{
		UpdateScoreCmd cmd = new UpdateScoreCmd();
		// Level id and score travel as strings in this command.
		cmd.LevelId = levelId.ToString();
		cmd.Score = score.ToString();

		SendUploadCmd(cmd, CmdType.UpdateScore);
	}

	public void FetchFriendsScore(int levelId, List<string> friendUDIDs)
	{
		FetchFriendsScoreCmd cmd = new FetchFriendsScoreCmd();
		cmd.LevelId = levelId.ToString();
		cmd.FriendIDs = friendUDIDs;

		SendFetchCmd(cmd, CmdType.FetchFriendsScore);
	}

	public void FetchRank(int levelId)
	{
		FetchRankCmd cmd = new FetchRankCmd();
		cmd.LevelId = levelId.ToString();

		SendFetchCmd(cmd, CmdType.FetchRank);
	}

	/// <summary>
	/// Fills the purchase command from the store's extra data. extra["originalJson"] is parsed for
	/// packageName and productId, and extra["token"] becomes the receipt. A missing key in extra or
	/// in the parsed object throws.
	/// </summary>
	public void PurchaseItem(string ItemId, string receipt, Dictionary<string, string> extra)
	{
		PurchaseItemCmd cmd = new PurchaseItemCmd();
		cmd.ItemId = ItemId;
		cmd.ReceiptId = receipt;
		cmd.ProjectName = "kepler";

        ReceiptData data = new ReceiptData();
        cmd.receiptData = data;

		cmd.Platform = "google";
		Dictionary<string, string> keyInfo =  new Dictionary<string, string>();
		keyInfo.Add("client_email", "YOUR_SERVICE_ACCOUNT_EMAIL");
		keyInfo.Add("private_key", "YOUR_SERVICE_ACCOUNT_PRIVATE_KEY");
		cmd.receiptData.keyObject = Json.Serialize(keyInfo);
		Dictionary<string, object> originalObj = Json.Deserialize(extra["originalJson"]) as Dictionary<string, object>;
		cmd.receiptData.packageName = originalObj["packageName"] as string;
		cmd.receiptData.productId = originalObj["productId"] as string;
		cmd.receiptData.receipt = extra["token"];

		SendUploadCmd(cmd, CmdType.PurchaseItem);
	}

	/// <summary>
	/// On failure, removes this request's ids from the saved RequestStaminaFacebookIds and saves.
	/// The pending list is cleared in every case.
	/// </summary>
	private void HandleRequestStaminaResult(IAppRequestResult result)
	{
		if (FacebookUtility.ResultValid(result))
		{
			GameDebug.Log("Network", string.Empty, "Request Stamina:\n" + result.RawResult);
		}
		else
		{
			if (!string.IsNullOrEmpty(result.Error)) {
				GameDebug.Log(result.Error);
			}
			UserSocialManager.Instance.SocialSave.RequestStaminaFacebookIds.RemoveAll(id => pendingRequestStaminaList.Contains(id));
			UserSocialManager.Instance.SocialSave.Save();
		}
		pendingRequestStaminaList.Clear();
	}

	public void FacebookRequestStamina(List<string> FacebookIds)
	{
		// The pending list is replaced, not appended to, so only the most recent request is
		// tracked.
		pendingRequestStaminaList.Clear();
		pendingRequestStaminaList.AddRange(FacebookIds);
		FB.AppRequest(ScriptLocalization.Get("FB_MoreLife_Desc"), OGActionType.SEND, staminaID, FacebookIds, string.Empty, ScriptLocalization.Get("Refill_Heart_Title"), HandleRequestStaminaResult);
	}

	private void HandleGrantStaminaResult(IAppRequestResult result)
	{
		if (FacebookUtility.ResultValid(result))
		{
			GameDebug.Log("Network", string.Empty, "Grant Stamina:\n" + result.RawResult);
		}
		else
		{
			if (!string.IsNullOrEmpty(result.Error)) {
				GameDebug.Log(result.Error);
			}
			UserSocialManager.Instance.SocialSave.SendStaminaFacebookIds.RemoveAll(id => pendingGrantStaminaList.Contains(id));
			UserSocialManager.Instance.SocialSave.Save();
			UserStatusManager.Instance.SetSendLife(UserStatusManager.Instance.GetSendLife() - pendingGrantStaminaList.Count);
			CitrusEventManager.instance.Raise(new AchievementUpdateEvent());
		}
		pendingGrantStaminaList.Clear();
	}

	/// <summary>
	/// Drops ids already in SendStaminaFacebookIds, removing them from the caller's list itself. It
	/// then records the rest as sent and raises SendLife by their count before the dialog opens.
	/// HandleGrantStaminaResult undoes both on failure. With [a, b, c] and b already sent, only a
	/// and c are requested and SendLife rises by 2.
	/// </summary>
	public void FacebookGrantStamina(List<string> FacebookIds)
	{
		FacebookIds.RemoveAll(id => UserSocialManager.Instance.SocialSave.SendStaminaFacebookIds.Contains(id));
		pendingGrantStaminaList.Clear();
		pendingGrantStaminaList.AddRange(FacebookIds);
		UserSocialManager.Instance.SocialSave.SendStaminaFacebookIds.AddRange(FacebookIds);
		UserSocialManager.Instance.SocialSave.Save();
		UserStatusManager.Instance.SetSendLife(UserStatusManager.Instance.GetSendLife() + FacebookIds.Count);
		CitrusEventManager.instance.Raise(new AchievementUpdateEvent());
		// When every id was filtered out, the save and event still happen but no request dialog
		// opens.
		if (FacebookIds.Count <= 0)
			return;
		FB.AppRequest(ScriptLocalization.Get("Send_Lives_Desc"), OGActionType.ASKFOR, staminaID, FacebookIds, string.Empty, ScriptLocalization.Get("Send_Lives_Title"), HandleGrantStaminaResult);
	}

	private void HandleRequestUnlockResult(IAppRequestResult result)
	{
		if (FacebookUtility.ResultValid(result))
		{
			GameDebug.Log("Network", string.Empty, "Request Unlock:\n" + result.RawResult);
		}
		else
		{
			if (!string.IsNullOrEmpty(result.Error)) {
				GameDebug.Log(result.Error);
			}
			UserSocialManager.Instance.SocialSave.RequestUnlockFacebookIds.RemoveAll(id => pendingRequestUnlockList.Contains(id));
			UserSocialManager.Instance.SocialSave.Save();
		}
		pendingRequestUnlockList.Clear();
	}

	public void FacebookRequestUnlock(List<string> FacebookIds, int worldIndex)
	{
		pendingRequestUnlockList.Clear();
		pendingRequestUnlockList.AddRange(FacebookIds);
		// The world index rides in the request's data field, which HandleReadRequests later
		// parses.
		FB.AppRequest(ScriptLocalization.Get("FB_UnlockLevel_Desc"), OGActionType.SEND, unlockID, FacebookIds, worldIndex.ToString(), ScriptLocalization.Get("UnlockLevel_Title"), HandleRequestUnlockResult);
	}

	/// <summary>
	/// A valid result raises SendUnlock by one per request, however many friends were chosen.
	/// </summary>
	private void HandleGrantUnlockResult(IAppRequestResult result)
	{
		if (FacebookUtility.ResultValid(result))
		{
			GameDebug.Log("Network", string.Empty, "Grant Unlock:\n" + result.RawResult);
			UserStatusManager.Instance.SetSendUnlock(UserStatusManager.Instance.GetSendUnlock() + 1);
			CitrusEventManager.instance.Raise(new AchievementUpdateEvent());
		}
		else if (!string.IsNullOrEmpty(result.Error)) {
			GameDebug.Log(result.Error);
		}
	}

	public void FacebookGrantUnlock(List<string> FacebookIds, string worldIndex)
	{
		FB.AppRequest(ScriptLocalization.Get("UnlockLevel_Desc"), OGActionType.ASKFOR, unlockID, FacebookIds, worldIndex, ScriptLocalization.Get("UnlockLevel_Title"), HandleGrantUnlockResult);
	}

	/// <summary>
	/// Cleans up and stores the player's pending app requests, deleting the ones that are not kept.
	/// The list is walked backwards so that removing an entry does not skip the next one. The kept
	/// requests are sorted oldest first and replace RequestsList.
	/// </summary>
	private void HandleReadRequests(IGraphResult result)
	{
		--currentProcesses;
		if (FacebookUtility.ResultValid(result))
		{
			GameDebug.Log("Network", string.Empty, "Read Requests:\n" + result.RawResult);
			List<object> requestList = (result.ResultDictionary["data"]) as List<object>;
			for (int i = requestList.Count - 1; i >= 0; --i)
			{
				object request = requestList[i];
				Dictionary<string, object> dic = request as Dictionary<string, object>;
				string id = dic["id"] as string;
				// Requests without an "object" field are deleted on the server and dropped.
				if (!dic.ContainsKey("object"))
				{
					DeleteMessage(id);
					requestList.Remove(request);
				}
				else
				{
					Dictionary<string, object> objDic = dic["object"] as Dictionary<string, object>;
					string appID = objDic["id"] as string;
					if (appID == unlockID)
					{
						// Unlock requests without a "data" payload cannot name a world, so they
						// are deleted.
						if (!dic.ContainsKey("data"))
						{
							DeleteMessage(id);
							requestList.Remove(request);
							continue;
						}

						string type = dic["action_type"] as string;
						if (type == "send")
						{
							// Incoming unlock requests are refused once three friends have been
							// helped.
							if (UserSocialManager.Instance.SocialSave.HelpedFriends.Count >= 3)
							{
								DeleteMessage(id);
								requestList.Remove(request);
								continue;
							}

							int worldIndex = int.Parse(dic["data"] as string);
							// Requests for a world at or below the unlocked world plus 2 are
							// deleted. With GetUnlockWorld returning 1 the limit is 3, so data "3"
							// is deleted and "4" is kept.
							int maxWorldIndex = UserStatusManager.Instance.GetUnlockWorld() + 2;
							if (maxWorldIndex >= worldIndex)
							{
								DeleteMessage(id);
								requestList.Remove(request);
								continue;
							}
							Dictionary<string, object> from = dic["from"] as Dictionary<string, object>;
							string facebookID = from["id"] as string;
							// Each friend is helped at most once; a repeat request from the same
							// friend is deleted.
							if (UserSocialManager.Instance.SocialSave.HelpedFriends.Contains(facebookID))
							{
								DeleteMessage(id);
								requestList.Remove(request);
								continue;
							}
							UserSocialManager.Instance.SocialSave.HelpedFriends.Add(facebookID);
							UserSocialManager.Instance.SocialSave.Save();
						}
					}
				}
			}

			// created_time strings are parsed with DateTime.Parse and sorted in ascending order,
			// so the oldest request comes first.
			requestList.Sort((x, y) => {
				string xDate = (x as Dictionary<string, object>)["created_time"] as string;
				string yDate = (y as Dictionary<string, object>)["created_time"] as string;
				DateTime xTime = DateTime.Parse(xDate);
				DateTime yTime = DateTime.Parse(yDate);
				return xTime.CompareTo(yTime);
			});
			UserSocialManager.Instance.SocialSave.RequestsList.Clear();
			UserSocialManager.Instance.SocialSave.RequestsList.AddRange(requestList);

			CitrusEventManager.instance.Raise(new UpdateMailEvent());
		}
		else if (!string.IsNullOrEmpty(result.Error)) {
			GameDebug.Log(result.Error);
		}
	}

	public void FacebookReadRequests()
	{
		++currentProcesses;
		// The fields listed in the query are the ones this handler reads.
		FB.API("/me/apprequests?fields=object,id,from,message,to,created_time,action_type,data", HttpMethod.GET, HandleReadRequests);
	}

	private void HandlePermissions(IGraphResult result)
	{
		// Decremented before the result is checked so that crFacebookProcesses is released even on
		// failure.
		--currentProcesses;
		if (FacebookUtility.ResultValid(result))
		{
			GameDebug.Log("Network", string.Empty, "Current Permission:\n" + result.RawResult);
			List<object> requestList = (result.ResultDictionary["data"]) as List<object>;
			bool havePublishAction = false;
			for (int i = 0; i < requestList.Count; ++i)
			{
				Dictionary<string, object> dic = requestList[i] as Dictionary<string, object>;
				if (dic.ContainsKey("permission"))
				{
					string perm = dic["permission"] as string;
					if (perm == "publish_actions")
					{
						havePublishAction = true;
						break;
					}
				}
			}
			// Set from the server's list every time, so a revoked publish_actions permission
			// clears the stored flag.
			UserSocialManager.Instance.SocialSave.bHavePublishPermission = havePublishAction;
		}
		else if (!string.IsNullOrEmpty(result.Error)) {
			GameDebug.Log(result.Error);
		}
	}

	public void GetAppPermission()
	{
		++currentProcesses;
		FB.API("/me/permissions", HttpMethod.GET, HandlePermissions);
	}

	private void HandleDeleteMessage(IGraphResult result)
	{
		if (FacebookUtility.ResultValid(result))
		{
			GameDebug.Log("Network", string.Empty, "Delete Message:\n" + result.RawResult);
		}
	}

	/// <summary>
	/// The counter drops for every result, but a life is added, and the counters updated, only when
	/// the delete succeeds.
	/// </summary>
	private void HandleDeleteMessageAddStamina(IGraphResult result)
	{
		--pendingReceiveStaminaCount;
		if (FacebookUtility.ResultValid(result))
		{
			GameDebug.Log("Network", string.Empty, "Delete Message:\n" + result.RawResult);
			UserStatusManager.Instance.SetReceiveLife(UserStatusManager.Instance.GetReceiveLife() + 1);
			UserItemManager.Instance.TryToAddStamina(1);
			CitrusEventManager.instance.Raise(new AchievementUpdateEvent());
		}
	}

	/// <summary>
	/// With bAddStamina the delete also grants one stamina through HandleDeleteMessageAddStamina;
	/// otherwise the result is only logged.
	/// </summary>
	public void DeleteMessage(string messageId, bool bAddStamina = false)
	{
		if (bAddStamina)
		{
			++pendingReceiveStaminaCount;
			FB.API("/" + messageId, HttpMethod.DELETE, HandleDeleteMessageAddStamina);
		}
		else
		{
			FB.API("/" + messageId, HttpMethod.DELETE, HandleDeleteMessage);
		}
	}

	void OnApplicationPause(bool pauseStatus)
	{
		// On resume, the app activation is reported again; if the SDK is not ready yet, it is
		// first initialised.
		if (!pauseStatus)
		{
			if (FB.IsInitialized)
			{

				FB.ActivateApp();
			}
			else
			{
				// Initialize the Facebook SDK
				FacebookUtility.InitSDK(()=>{
					FB.ActivateApp();
					GameDebug.Log("Facebook inited");
				});
			}
		}
	}

	/// <summary>
	/// Posts player feedback as JSON. The title combines the UDID and the current time, and the
	/// highest cleared level goes as a serialised "misc" string.
	/// </summary>
	public IEnumerator crFeedback(string content)
	{
		string Url = ServerSettings.Get("https://feedback.example:8443/add_feedback");

		Dictionary<string, object> dic = new Dictionary<string, object>();
		string udid = GetUDID();
		string title = "Kepler_" + udid + "_" + UnbiasedTime.Instance.Now().ToString();

		dic.Add("title", title);
		dic.Add("udid", udid);
		dic.Add("content", content);
		Dictionary<string, string> miscDic = new Dictionary<string, string>();
		miscDic.Add("mlv", UserStatusManager.Instance.GetClearedLevel().ToString());
		dic.Add("misc", Json.Serialize(miscDic));

		string jsonStr = Json.Serialize(dic);
		GameDebug.Log(jsonStr);
		Dictionary<string, string> headers = new Dictionary<string, string>();
		headers.Add("Content-Type", "application/json");
		WWW www = new WWW(Url, UTF8Encoding.UTF8.GetBytes(jsonStr), headers);
        // The wait adds up Time.deltaTime, so after about 5 seconds of frames without completion
        // the coroutine ends without logging anything.
        float timeOut = 5.0f; //5 seconds
        float timer = 0.0f;
		while (!www.isDone && string.IsNullOrEmpty(www.error))
		{
            if (timer > timeOut) 
			{
				yield break;
			}
            timer += Time.deltaTime;
			yield return null;
		}

		if (string.IsNullOrEmpty(www.error))
		{
			GameDebug.Log("Send message successfully ");
		}
		else
		{
			GameDebug.Log(www.error);
		}
	}
		
	/// <summary>
	/// The Facebook id wins whenever one is stored; otherwise the device's unique identifier is
	/// used.
	/// </summary>
	public string GetUDID()
	{
		if (UserStatusManager.Instance.FBIdExsits())
		{
			return UserStatusManager.Instance.GetCurrentUserFBId();
		}
		else
		{
			return SystemInfo.deviceUniqueIdentifier;
		}
	}

	/// <summary>
	/// Builds the save payload sent to the server. It holds the project header, identity, highest
	/// level and data id, level scores split into "LvScore{i}" chunks, and a "Misc" map of the
	/// remaining player state.
	/// </summary>
	public Dictionary<string, object> GetCurrentLocalSave()
	{
		Dictionary<string, object> dic = new Dictionary<string, object>();
		dic.Add("ProjectName", "Kepler");
		dic.Add("Token", string.Empty);

		Dictionary<string, object> infos = new Dictionary<string, object>();
		infos.Add("UDID", UserStatusManager.Instance.GetCurrentUserFBId());
		infos.Add("MaxLevel", UserStatusManager.Instance.GetClearedLevel());
		infos.Add("DataID", UserStatusManager.Instance.GetDataId());
		List<int> scores = UserDataManager.Instance.LevelDataSave.GetLevelScoreList();
		// Index 0 of the score list is skipped and the rest goes in chunks of LevelsPerField. With
		// 25 scores, LvScore0 holds indices 1 to 10, LvScore1 holds 11 to 20, LvScore2 holds 21 to
		// 24, and the loop stops at i = 3 because 31 is not below 25.
		for (int i = 0; i * LevelsPerField + 1 < scores.Count; ++i)
		{
			infos.Add("LvScore" + i, Json.Serialize(scores.GetRange(i * LevelsPerField + 1, Mathf.Min(LevelsPerField, scores.Count - i * LevelsPerField - 1))));
		}

		Dictionary<string, object> misc = new Dictionary<string, object>();
		misc.Add("mlv", UserStatusManager.Instance.GetClearedLevel());
		misc.Add("mWorld", UserStatusManager.Instance.GetUnlockWorld());
		misc.Add("url", UserStatusManager.Instance.GetIconUrl());
		// The full score list is also included here, alongside the chunks.
		misc.Add("scores", scores);
		misc.Add("stars", UserDataManager.Instance.LevelDataSave.GetLevelStarNums());
		misc.Add("items", UserItemManager.Instance.GetCurrentUserItems());
		misc.Add("achievements", UserStatusManager.Instance.GetAchievements());
		misc.Add("rewards", UserStatusManager.Instance.GetMapReward());
		misc.Add("helpedFriends", UserSocialManager.Instance.SocialSave.HelpedFriends);	
		misc.Add("lifeSend", UserStatusManager.Instance.GetSendLife());
		misc.Add("lifeReceive", UserStatusManager.Instance.GetReceiveLife());
		misc.Add("unlockSend", UserStatusManager.Instance.GetSendUnlock());
		misc.Add("facebookReward", UserStatusManager.Instance.GetFacebookReward());
		misc.Add("totalIAP", UserStatusManager.Instance.GetIAPCount());
		misc.Add("skinUses", UserStatusManager.Instance.GetSkinUses());
		misc.Add("logins", UserStatusManager.Instance.GetConsecutiveLogin());
		misc.Add("lastLogin", UserStatusManager.Instance.GetLastLoginTime());
		misc.Add("staminaticksntc", UserStatusManager.Instance.GetStaminaTicks());
		misc.Add("totallogins", UserStatusManager.Instance.GetAccumulateLogin());
		misc.Add("davinciPurchase", UserStatusManager.Instance.GetDavinciPurchase());
		misc.Add("hotDealPurchase", UserStatusManager.Instance.GetHotDealPurchase());
		misc.Add("tutors", UserStatusManager.Instance.GetTutorials());
		
		infos.Add("Misc", misc);
		dic.Add("UInfo", infos);

		return dic;
	}

	/// <summary>
	/// Replaces local progress with the server save in json, then saves every manager and resets
	/// notifications. Required fields are read with GetField. Optional fields that are missing fall
	/// back to 0, or to a reset in the case of tutorials.
	/// </summary>
	public void OverwriteData(JSONObject json)
	{
		int server_maxlevel = (int)json.GetField("mlv").n;
		UserStatusManager.Instance.SetClearedLevel(server_maxlevel);
		// The last visited level becomes mlv itself at the end of a planet, or mlv + 1 otherwise;
		// for mlv 20 not at a planet's end, that is 21.
		if (GameLevelManager.Instance.LevelIsTheEndOfPlanet(server_maxlevel))
		{
			UserStatusManager.Instance.SetLastVisitedLevel(server_maxlevel);
		}
		else
		{
			UserStatusManager.Instance.SetLastVisitedLevel(server_maxlevel + 1);	
		}
		GameLevelManager.Instance.GoToNextLevel = false;
		GameLevelManager.Instance.ShowPopup = false;

		int local_unlockworld = UserStatusManager.Instance.GetUnlockWorld();
		int server_unlockworld = (int)json.GetField("mWorld").n;
		UserStatusManager.Instance.SetUnlockWorld(server_unlockworld);

		string imgURL = json.GetField("url").str;
		UserStatusManager.Instance.SetIconUrl(imgURL);

		// Stamina ticks are restored only when the server sent them, and the same flag tells
		// SetCurrentUserItems whether to recover stamina.
		bool bRecoverStamina = false;
		if (json.HasField("staminaticksntc"))
		{
			bRecoverStamina = true;
			UserStatusManager.Instance.SetStaminaTicks((long)json.GetField("staminaticksntc").n);
		}

		List<JSONObject> scores = json.GetField("scores").list;
		UserDataManager.Instance.LevelDataSave.SetLevelScoreList(scores);
		List<JSONObject> stars = json.GetField("stars").list;
		UserDataManager.Instance.LevelDataSave.SetLevelStarList(stars);

		Dictionary<string, string> items = json.GetField("items").ToDictionary();
		UserItemManager.Instance.SetCurrentUserItems(items, bRecoverStamina);

		List<JSONObject> achievements = json.GetField("achievements").list;
		UserStatusManager.Instance.SetAllAchievements(achievements);

		List<JSONObject> rewards = json.GetField("rewards").list;
		UserStatusManager.Instance.SetAllMapRewards(rewards);

		List<JSONObject> helpedFriends = json.GetField("helpedFriends").list;
		List<string> localHelpedFriends = UserSocialManager.Instance.SocialSave.HelpedFriends;
		// Server entries are merged into the local helped-friends list without duplicates,
		// stopping once it holds three.
		for (int i = 0; i < helpedFriends.Count; ++i)
		{
			if (localHelpedFriends.Count >= 3)
			{
				break;
			}
			if (!localHelpedFriends.Contains(helpedFriends[i].str))
			{
				localHelpedFriends.Add(helpedFriends[i].str);
			}
		}

		if (json.HasField("tutors"))
		{
			List<JSONObject> tutors = json.GetField("tutors").list;
			UserStatusManager.Instance.SetAllTutors(tutors);
		}
		else
		{
			UserStatusManager.Instance.ResetAllTutors();
		}

		UserStatusManager.Instance.SetSendLife((int)json.GetField("lifeSend").n);
		UserStatusManager.Instance.SetReceiveLife((int)json.GetField("lifeReceive").n);
		UserStatusManager.Instance.SetSendUnlock((int)json.GetField("unlockSend").n);
		UserStatusManager.Instance.SetFacebookReward((int)json.GetField("facebookReward").n);
		UserStatusManager.Instance.SetIAPCount((int)json.GetField("totalIAP").n);
		if (json.HasField("skinUses"))
		{
			UserStatusManager.Instance.SetSkinUses((int)json.GetField("skinUses").n);
		}
		else
		{
			UserStatusManager.Instance.SetSkinUses(0);
		}

		if (json.HasField("logins"))
		{
			UserStatusManager.Instance.SetConsecutiveLogin((int)json.GetField("logins").n);
		}
		else
		{
			UserStatusManager.Instance.SetConsecutiveLogin(0);
		}

		if (json.HasField("lastLogin"))
		{
			UserStatusManager.Instance.SetLastLoginTime((long)json.GetField("lastLogin").n);
		}
		else
		{
			UserStatusManager.Instance.SetLastLoginTime(0);
		}

		if (json.HasField("totallogins"))
		{
			UserStatusManager.Instance.SetAccumulateLogin((int)json.GetField("totallogins").n);
		}
		else
		{
			UserStatusManager.Instance.SetAccumulateLogin(0);
		}

		if (json.HasField("davinciPurchase"))
		{
			UserStatusManager.Instance.SetDavinciPurchase((int)json.GetField("davinciPurchase").n);
		}
		else
		{
			UserStatusManager.Instance.SetDavinciPurchase(0);
		}

		if (json.HasField("hotDealPurchase"))
		{
			UserStatusManager.Instance.SetHotDealPurchase((int)json.GetField("hotDealPurchase").n);
		}
		else
		{
			UserStatusManager.Instance.SetHotDealPurchase(0);
		}
		// CheckLogin runs after the login counters and times have been restored.
		UserStatusManager.Instance.CheckLogin();

		UserStatusManager.Instance.SaveData();
		UserItemManager.Instance.SaveData();
		UserSocialManager.Instance.SaveData();
		UserDataManager.Instance.LevelDataSave.Save();
		Singleton<NotificationUtility>.Instance.ResetAllNotification();
	}

	/// <summary>
	/// Uploads the local save when a Facebook id is stored and the save differs from the last one
	/// the server accepted. The JSON is hashed with MD5 and written as 32 uppercase hex digits.
	/// </summary>
	public void UploadAllUserData(bool bForceSave = false)
	{
		if (string.IsNullOrEmpty(UserStatusManager.Instance.GetCurrentUserFBId()))
			return;

		Dictionary<string, object> saveDict = GetCurrentLocalSave();

		var md5 = new MD5CryptoServiceProvider();
		byte[] originalBytes = Encoding.ASCII.GetBytes(Json.Serialize(saveDict));
		byte[] hashBytes = md5.ComputeHash(originalBytes);
		StringBuilder sb = new StringBuilder();
		for (int i = 0; i < hashBytes.Length; i++)
		{
			sb.Append(hashBytes[i].ToString("X2"));
		}
		string newMD5 = sb.ToString();

		// currentMD5 only changes when the server accepts an upload, so data that failed to upload
		// is sent again on the next call.
		if (currentMD5 == newMD5)
		{
			return;
		}
		
		(saveDict["UInfo"] as Dictionary<string, object>).Add("MD5", newMD5);

		if (bForceSave)
		{
			saveDict.Add("ForceSave", true);
		}
		StartCoroutine(crUpdateAllUserData(Json.Serialize(saveDict), newMD5));
	}

	/// <summary>
	/// Posts the serialised save and waits up to about 5 seconds of frame time, ending silently if
	/// that runs out. Error 6 keeps the server's "userData" in remoteSaving. Error 0 records md5 as
	/// accepted, and other codes change nothing.
	/// </summary>
	IEnumerator crUpdateAllUserData(string data, string md5)
	{
		GameDebug.Log("User data is " + data);
		string Url = ServerSettings.Get("https://game.example:8443/save_user_data");

		// Unlike the other JSON posts in this class, no Content-Type header is set here.
		WWW www = new WWW(Url, UTF8Encoding.UTF8.GetBytes(data));

        float timeOut = 5.0f; //5 seconds
        float timer = 0.0f;
		while (!www.isDone && string.IsNullOrEmpty(www.error))
		{
            if (timer > timeOut) 
			{
				yield break;
			}
            timer += Time.deltaTime;
			yield return null;
		}

		GameDebug.Log("update result: " + www.text);
		if (string.IsNullOrEmpty(www.error))
		{
			if (string.IsNullOrEmpty(www.text))
			{
				GameDebug.Log("Got empty result from server");
				yield break;
			}
			JSONObject json = new JSONObject(www.text, -2, false, false);
			int error = (int)json["error"].n;
			if (error == 6)
			{
				remoteSaving = json["userData"].ToString();
				GameDebug.Log("remote data is " + remoteSaving);
			}
			else if (error == 0)
			{
				currentMD5 = md5;
				GameDebug.Log("Data overwrite successfully ");
			}
		}
		else
		{
			GameDebug.Log(www.error);
		}
	}

	/// <summary>
	/// True while an answer with error 6 has left a server save that ResetRemote has not yet
	/// cleared.
	/// </summary>
	public bool HaveRemoteData()
	{
		return !string.IsNullOrEmpty(remoteSaving);
	}

	public string GetRemoteData()
	{
		return remoteSaving;
	}

	public void ResetRemote()
	{
		remoteSaving = string.Empty;
	}
}
