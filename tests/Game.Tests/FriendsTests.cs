/*
 * Runs the Facebook friend features end to end. Settings writes a JSON account (user, friends, app
 * requests, permissions) to a temp file and points FB.SettingsPath at it. LogIn drives
 * NetworkHost's Facebook login until no process is pending, while Post and Get reach the game
 * server as other players' clients would. Requests reads the same file back, so requests the game
 * adds or deletes appear in its apprequests array. The tests build the friend views by hand and
 * check what login, life requests, mail, selection, rankings and the level-end list do to the
 * saved status and to that file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Text.Json.Nodes;
using CitrusFramework;
using DG.Tweening;
using Facebook.Unity;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static SceneObjects;

// Friends through Facebook.
public class FriendsTests
{
	/// <summary>
	/// One HttpClient serves all tests. Post and Get block on .Result, so each call finishes before
	/// the next step.
	/// </summary>
	static readonly HttpClient Http = new HttpClient();

	static string Unique(string name)
	{
		// Appends the first 10 hex digits of a new GUID, as in "fb" plus 10 characters. Ids and
		// file names then don't clash between tests or runs against the same server.
		return name + Guid.NewGuid().ToString("N").Substring(0, 10);
	}

	static T Labeled<T>(GameObject parent, string name) where T : Component
	{
		return Child(parent, name).AddComponent<T>();
	}

	// The Facebook account the stand-in answers from: the user, friends and app requests.
	static string Settings(string userId, string[] friendIds, params JsonObject[] requests)
	{
		string pic = TestGame.ServerUrl("picture/");
		// Each friend's picture URL is the server's picture/ path followed by that friend's id.
		JsonArray friends = new JsonArray(friendIds.Select(id => (JsonNode)new JsonObject { ["id"] = id, ["name"] = "Friend " + id, ["picture"] = pic + id }).ToArray());
		JsonObject s = new JsonObject
		{
			["user"] = new JsonObject { ["id"] = userId, ["name"] = "Player " + userId, ["picture"] = pic + userId },
			["friends"] = friends,
			["invitable_friends"] = new JsonArray(),
			["apprequests"] = new JsonArray(requests),
			["permissions"] = new JsonArray("public_profile"),
		};
		// Each account gets its own file under a "game-tests" temp folder. The folder is created
		// first because WriteAllText does not create directories.
		string path = Path.Combine(Path.GetTempPath(), "game-tests", Unique("fb") + ".json");
		Directory.CreateDirectory(Path.GetDirectoryName(path));
		File.WriteAllText(path, s.ToJsonString());
		FB.SettingsPath = path;
		return path;
	}

	static JsonArray Requests(string path)
	{
		return JsonNode.Parse(File.ReadAllText(path))["apprequests"].AsArray();
	}

	// Another player's client talking to the game server.
	static void Post(string path, JsonObject body)
	{
		// EnsureSuccessStatusCode throws on a non-success status, failing the test at the post
		// itself.
		Http.PostAsync(TestGame.ServerUrl(path), new StringContent(body.ToJsonString(), Encoding.UTF8, "application/json")).Result.EnsureSuccessStatusCode();
	}

	static JsonObject Get(string path)
	{
		return JsonNode.Parse(Http.GetStringAsync(TestGame.ServerUrl(path)).Result).AsObject();
	}

	static void LogIn()
	{
		NetworkHost.Instance.Init();
		NetworkHost.Instance.LoginWithFB();
		// Login is finished only when NetworkHost reports no running processes.
		Assert.True(Host.RunUntil(() => NetworkHost.Instance.currentProcesses == 0));
	}

	// A popup's enter animation: a CanvasGroup and the two tweens (enter, close).
	static void Popup(GameObject root, UIMoveAnimationView view)
	{
		// A CanvasGroup plus two tweens. Only the first is assigned as enterAnimation.
		root.AddComponent<CanvasGroup>();
		GameObject anim = Child(root, "Anim");
		view.enterAnimation = anim.AddComponent<DOTweenAnimation>();
		anim.AddComponent<DOTweenAnimation>();
	}

	[Fact]
	public void LoginStoresTheUserAndRaisesTheEventAndNoSettingsLeavesAGuest()
	{
		TestGame.NewDevice();
		string me = Unique("fb");
		// Two friends in the account, so the friend list below must hold 2.
		Settings(me, new[] { Unique("fb"), Unique("fb") });
		int logins = 0;
		CitrusEventManager.instance.AddListener<FacebookLogInEvent>(e => ++logins);
		LogIn();

		Assert.Equal(me, UserStatusManager.Instance.GetCurrentUserFBId());
		Assert.Equal(1, logins);
		Assert.Equal(1, UserStatusManager.Instance.GetFacebookReward());
		Assert.Equal("Player " + me, UserStatusManager.Instance.GetName());
		Assert.Equal(2, UserSocialManager.Instance.SocialSave.CurrentFriendList.Count);
		// Polls the server until it holds this user's save, keyed by the Facebook id.
		Assert.True(Host.RunUntil(() => Get("test/saves").ContainsKey(me)));
		// The first profile picture fetched is kept as the icon.
		Labeled<Image>(NetworkHost.Instance.gameObject, "Portrait");
		NetworkHost.Instance.GetImage();
		// The expected bytes are the JPG encoding of a fresh 1×1 texture.
		Assert.Equal(new Texture2D(1, 1).EncodeToJPG(), UserStatusManager.Instance.GetIcon());

		// A new device whose account file has no user. Login leaves no Facebook id and no session,
		// and the event count stays at 1.
		TestGame.NewDevice();
		CitrusEventManager.instance.AddListener<FacebookLogInEvent>(e => ++logins);
		LogIn();
		Assert.True(string.IsNullOrEmpty(UserStatusManager.Instance.GetCurrentUserFBId()));
		Assert.False(FB.IsLoggedIn);
		Assert.Equal(1, logins);
	}

	[Fact]
	public void FriendsHighestLevelsPutTheirIconsOnTheMap()
	{
		TestGame.NewDevice();
		string ann = Unique("fb"), bob = Unique("fb");
		// Two other players' saves on the server, with highest levels 3 and 5.
		Post("save_user_data", new JsonObject { ["UInfo"] = new JsonObject { ["UDID"] = ann, ["MaxLevel"] = 3, ["DataID"] = 1, ["Misc"] = new JsonObject() } });
		Post("save_user_data", new JsonObject { ["UInfo"] = new JsonObject { ["UDID"] = bob, ["MaxLevel"] = 5, ["DataID"] = 1, ["Misc"] = new JsonObject() } });

		MenuScene scene = MenuScene.Build();

		Settings(Unique("fb"), new[] { ann, bob });
		LogIn();
		// One frame so the map cells pick up the friends' progress.
		Host.Step();

		Assert.Equal(bob, UserSocialManager.Instance.SocialSave.FriendProgress[5]);
		// For levels 1 to 5, only cells 3 and 5 show a friend icon, matching Ann's 3 and Bob's 5.
		Assert.Equal(new[] { false, false, true, false, true }, Enumerable.Range(1, 5).Select(id => scene.Cell(id).friendProgress.activeSelf));
	}

	// The friend picker: the row prefab (name, picture, check mark) and the view's groups.
	static UIFriendHelpView BuildHelpView()
	{
		GameObject prefab = Host.CreatePrefab("CurrentFriend");
		UICurrentFriend row = prefab.AddComponent<UICurrentFriend>();
		row.name = Labeled<Text>(prefab, "Name");
		row.image = Labeled<Image>(prefab, "Picture");
		row.checkMark = Labeled<Image>(prefab, "Check");

		GameObject root = new GameObject("FriendHelpView");
		root.SetActive(false);
		UIFriendHelpView view = root.AddComponent<UIFriendHelpView>();
		Popup(root, view);
		view.currentFriendPrefab = prefab;
		view.grid = Child(root, "Grid");
		view.checkAllMark = Child(root, "CheckAll");
		view.selectAll = Child(root, "SelectAll");
		view.title = Labeled<Text>(root, "Title");
		view.warningText = Labeled<Text>(root, "Warning");
		// The six groups are set by reflection from their names. GetField(string) finds public
		// fields only.
		foreach (string name in new[] { "topInvite", "topAsk", "topSend", "refillGroup", "unlockGroup", "inviteGroup" })
			typeof(UIFriendHelpView).GetField(name).SetValue(view, Child(root, name));
		root.SetActive(true);
		return view;
	}

	static void Send(UIFriendHelpView view, UIFriendHelpView.FriendHelpMode mode)
	{
		view.UpdateWithMode(mode);
		view.CommonPopupShow();
		// Half a second lets the popup's enter tween finish before SendRequest, and the second
		// half second follows the send.
		Host.RunFor(0.5f);
		view.SendRequest();
		Host.RunFor(0.5f);
	}

	[Fact]
	public void AskingTwoFriendsForLivesSendsOneRequestAndASecondSendThatDayIsRefusedTillTheNextDaysLogin()
	{
		TestGame.NewDevice();
		// The session starts on yesterday's date, so resetting the clock later makes the next
		// login a new day.
		UnbiasedTime.SetNow(DateTime.Now.AddDays(-1));
		TestGame.RunToPlay();
		string me = Unique("fb"), ann = Unique("fb"), bob = Unique("fb");
		string path = Settings(me, new[] { ann, bob });
		LogIn();
		UIFriendHelpView view = BuildHelpView();

		Send(view, UIFriendHelpView.FriendHelpMode.AskForStamina);
		// Only this player's outgoing requests are kept: one per friend, so 2.
		List<JsonNode> asks = Requests(path).Where(r => (string)r["from"]["id"] == me).ToList();
		Assert.Equal(2, asks.Count);
		Assert.Equal(new[] { ann, bob }, asks.Select(r => (string)r["to"]["id"]).ToArray());
		// The part of each request id before "_" is the same for both, showing that one request
		// went to two recipients.
		Assert.Single(asks.Select(r => ((string)r["id"]).Split('_')[0]).Distinct());
		Assert.All(asks, r => Assert.Equal(NetworkHost.staminaID, (string)r["object"]["id"]));
		Assert.Equal(new[] { ann, bob }, UserSocialManager.Instance.SocialSave.RequestStaminaFacebookIds);

		// A gift that fails is not counted, and the friends can be sent to after it.
		FB.SettingsPath = null;
		// With no account path the gift fails, and the send counter stays 0.
		Send(view, UIFriendHelpView.FriendHelpMode.SendStamina);
		Assert.Equal(0, UserStatusManager.Instance.GetSendLife());
		FB.SettingsPath = path;
		Send(view, UIFriendHelpView.FriendHelpMode.SendStamina);
		Send(view, UIFriendHelpView.FriendHelpMode.SendStamina);
		// After two sends that day, the file still holds two askfor requests and the send counter
		// is 2.
		Assert.Equal(2, Requests(path).Count(r => (string)r["action_type"] == "askfor"));
		Assert.Equal(2, UserStatusManager.Instance.GetSendLife());

		// The clock returns to now, and RunToPlay counts as the next day's login.
		UnbiasedTime.ResetNow();
		TestGame.RunToPlay();
		Send(view, UIFriendHelpView.FriendHelpMode.SendStamina);
		// The send on the new day adds two more askfor requests, one per friend, for 4 in all.
		Assert.Equal(4, Requests(path).Count(r => (string)r["action_type"] == "askfor"));
	}

	[Fact]
	public void AnAcceptedLifeRequestAddsALifeAndLeavesTheMail()
	{
		TestGame.NewDevice();
		// A unique prefix, "_" and the recipient's id, matching the form of request ids split at
		// '_' above.
		string me = Unique("fb"), ann = Unique("fb"), id = Unique("") + "_" + me;
		string path = Settings(me, new[] { ann }, new JsonObject
		{
			["id"] = id, ["from"] = new JsonObject { ["id"] = ann, ["name"] = "Ann" }, ["to"] = new JsonObject { ["id"] = me },
			["message"] = "A life for you", ["object"] = new JsonObject { ["id"] = NetworkHost.staminaID },
			["action_type"] = "askfor", ["created_time"] = "2024-01-01T10:00:00+0000"
		});
		int lifeId = UserStatusManager.Instance.GetItemIDByType(UserStatus.StatusType.StaminaTicksUTC);
		// Two lives are removed, then the count is read, so the +1 after Accept is measured from a
		// known value.
		UserItemManager.Instance.AddItem(lifeId, -2);
		int lives = UserItemManager.Instance.GetCount(lifeId);

		GameObject prefab = Host.CreatePrefab("MailItem");
		UIMailItem item = prefab.AddComponent<UIMailItem>();
		item.fromName = Labeled<Text>(prefab, "From");
		item.message = Labeled<Text>(prefab, "Message");
		item.image = Labeled<Image>(prefab, "Picture");
		GameObject root = new GameObject("FriendMailView");
		root.SetActive(false);
		UIFriendMailView mail = root.AddComponent<UIFriendMailView>();
		mail.nonEmptyGroup = Child(root, "Mails");
		mail.emptyGroup = Child(root, "Empty");
		mail.grid = Child(mail.nonEmptyGroup, "Grid").transform;
		mail.mailItemPrefab = prefab;
		// The view is activated only after its groups, grid and prefab are set.
		root.SetActive(true);

		LogIn();
		// Login loads the one pending request into a single mail row.
		Assert.Equal(1, mail.grid.childCount);
		UIMailItem row = mail.grid.GetChild(0).GetComponent<UIMailItem>();
		Assert.Equal("Ann", row.fromName.text);
		Assert.True(mail.nonEmptyGroup.activeSelf);

		// Accepting adds one life, deletes the request from the account file and switches to the
		// empty group.
		row.Accept();
		Assert.Equal(lives + 1, UserItemManager.Instance.GetCount(lifeId));
		Assert.Empty(Requests(path));
		Assert.True(mail.emptyGroup.activeSelf);

		// A request without a sender is dropped, and the row that showed Ann's mail is hidden.
		UserSocialManager.Instance.SocialSave.RequestsList.Add(new Dictionary<string, object> { ["id"] = Unique("") });
		// The mail list is rebuilt. The sender-less request adds no row, and Ann's old row is
		// hidden.
		CitrusEventManager.instance.Raise(new UpdateMailEvent());
		Assert.False(row.gameObject.activeSelf);
	}

	[Fact]
	public void AFriendRowsCheckFollowsItsTapsAndLeavingSelectModeUnselectsIt()
	{
		TestGame.NewDevice();
		// GameFriendMain exists before the row, and the row's taps are read back from its
		// SelectedFriends.
		GameFriendMain list = new GameObject("FriendMain").AddComponent<GameFriendMain>();
		UIMenuFriendItem row = new GameObject("MenuFriendItem").AddComponent<UIMenuFriendItem>();
		row.udid = Unique("u");
		row.selectBtn = Child(row.gameObject, "Select", false);
		row.selectBtn.AddComponent<Image>();
		GameObject check = Child(row.selectBtn, "Check", false);
		check.AddComponent<Image>();

		// In select mode each tap toggles the check. One tap turns it on, two more leave it on,
		// and the udid is listed once.
		row.SetSelect(true);
		row.OnSelectBtn();
		Assert.True(check.activeSelf);
		row.OnSelectBtn();
		row.OnSelectBtn();
		Assert.True(check.activeSelf);
		Assert.Equal(new[] { row.udid }, list.SelectedFriends);

		// Leaving select mode clears the check and the list, so re-entering starts unchecked.
		row.SetSelect(false);
		row.SetSelect(true);
		Assert.False(check.activeSelf);
		Assert.Empty(list.SelectedFriends);
		row.OnSelectBtn();
		Assert.True(check.activeSelf);
		Assert.Equal(new[] { row.udid }, list.SelectedFriends);
	}

	[Fact]
	public void TheRankingViewsPlayerRowShowsTheScoreOfTheLevelItIsOpenedFor()
	{
		TestGame.NewDevice();
		// Different scores for levels 3 and 4 show that Show(level) reads the level it was opened
		// for.
		UserDataManager.Instance.LevelDataSave.SetLevelScores(3, 300);
		UserDataManager.Instance.LevelDataSave.SetLevelScores(4, 400);
		GameObject root = new GameObject("FriendsView");
		root.SetActive(false);
		UIFriendsView view = SceneObjects.Popup<UIFriendsView>(root);
		GameObject me = Child(root, "Player");
		view.player = me.AddComponent<UIFriend>();
		view.player.img = Labeled<Image>(me, "Picture");
		view.player.nameText = Labeled<Text>(me, "Name");
		view.player.gameScore = Labeled<Text>(me, "Score");
		view.player.aRank = Child(me, "RankPicture").transform;
		view.player.bRank = Labeled<Text>(me, "Rank").transform;
		view.player.rankPics = new List<Sprite>();
		foreach (string name in new[] { "friendBgGrid", "friendRankGrid", "worldBgGrid", "worldRankGrid" })
			typeof(UIFriendsView).GetField(name).SetValue(view, Child(root, name).transform);
		view.bgPrefab = Host.CreatePrefab("FriendBg");

		view.Show(3);
		Host.Step();
		Assert.Equal("300", view.player.gameScore.text);
		// The view is closed and half a second passes for its tween before it is reopened for
		// level 4.
		view.Close();
		Host.RunFor(0.5f);
		view.Show(4);
		Host.Step();
		Assert.Equal("400", view.player.gameScore.text);
	}

	[Fact]
	public void AfterALevelTheEndViewListsTheFriendsScoresWithThePlayersInOrder()
	{
		TestGame.NewDevice();
		string ann = Unique("u"), bob = Unique("u");
		// Each tuple is (udid, name, score on level 7). The friends are posted as name and score
		// commands.
		foreach (var f in new[] { (ann, "Ann", 500), (bob, "Bob", 1500) })
		{
			Post("cmd", new JsonObject { ["Cmd"] = "ChangeName", ["UDID"] = f.Item1, ["NewName"] = f.Item2 });
			Post("cmd", new JsonObject { ["Cmd"] = "UpdateScore", ["UDID"] = f.Item1, ["LevelId"] = "7", ["Score"] = f.Item3.ToString() });
		}
		// A fresh user id, so this player's rows don't mix with earlier runs.
		UserStatusManager.Instance.SetCurrentUserId(Unique("u"));
		Settings(Unique("fb"), new string[0]);
		LogIn();
		NetworkHost.Instance.ConfirmAddFriend(ann);
		NetworkHost.Instance.ConfirmAddFriend(bob);

		// An earlier play of the level sent its score and fetched the friends'.
		Singleton<RankUtility>.Instance.StartCoroutine(Singleton<RankUtility>.Instance.crSetScore(7, 300));
		List<FriendScore> fetched;
		// Waits until the fetched friend scores are stored under level "7".
		Assert.True(Host.RunUntil(() => UserSocialManager.Instance.SocialSave.TrytoGetFriendScores("7", out fetched)));

		GameObject prefab = Host.CreatePrefab("RankUser");
		UIRankUser user = prefab.AddComponent<UIRankUser>();
		user.scoreText = Labeled<Text>(prefab, "Score");
		user.userImage = Labeled<Image>(prefab, "Picture");
		user.mask = Labeled<Image>(prefab, "Mask");
		user.nameText = Labeled<Text>(prefab, "Name");
		user.rankText = Labeled<Text>(prefab, "Rank");
		user.background = Labeled<Image>(prefab, "Background");
		user.rankImage = Labeled<Image>(prefab, "RankImage");
		// Three rank sprites for the top places.
		user.rankSprite = Enumerable.Range(1, 3).Select(i => Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), Vector2.zero)).ToList();
		GameObject root = new GameObject("PuzzleGameEnd");
		root.SetActive(false);
		UIPuzzleGameEnd end = root.AddComponent<UIPuzzleGameEnd>();
		Host.SetField(end, "Next", Labeled<Button>(root, "Next"));
		end.rankGrid = Child(root, "Rank").AddComponent<RectTransform>();
		end.userRankPrefab = prefab;
		root.SetActive(true);

		// The win of this play, as GameMain shows it.
		Singleton<RankUtility>.Instance.ResetDefeatedFriendScore();
		// A score of 1000 sits between Bob's 1500 and Ann's 500. The order is therefore Bob, the
		// player, Ann, and the defeated friend is Ann, the one just below.
		end.UpdateRank(Singleton<RankUtility>.Instance.GetCurrentFriendScoreList(7, 1000));
		// Five frames for the end view to build its rank rows.
		Host.Step(5);

		var rows = Enumerable.Range(0, end.rankGrid.childCount).Select(i => end.rankGrid.GetChild(i).GetComponent<UIRankUser>()).ToList();
		Assert.Equal(new[] { "Bob", "Me", "Ann" }, rows.Select(r => r.nameText.text).ToArray());
		Assert.Equal(new[] { "1500", "1000", "500" }, rows.Select(r => r.scoreText.text).ToArray());
		Assert.Equal(ann, Singleton<RankUtility>.Instance.GetDefeatedFriendScore().UDID);
	}
}
