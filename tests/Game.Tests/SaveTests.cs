/*
 * Checks the save on the device and in the cloud, and the notices board. Values set through the
 * user managers must survive TestGame.Restart. Two devices on one Facebook account, each logged in
 * through LoginOnLoadingScene, must lead to a sync screen where picking the remote copy replaces
 * the local data. ServerSave reads the server's copy for an account, which lets the tests wait on
 * uploads and compare DataID and MaxLevel. An upload of an unchanged save must be skipped. The
 * notice board must fill its grid from the game data.
 */
using System;
using System.IO;
using System.Net.Http;
using System.Text.Json.Nodes;
using CitrusFramework;
using Facebook.Unity;
using GameDataEditor;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using static SceneObjects;

// The save on the device and in the cloud; the notices board.
public class SaveTests
{
	[Fact]
	public void ManagersKeepWhatIsSetAcrossARestart()
	{
		TestGame.NewDevice();
		// Stars on levels 3 and 4 (2 + 3) give the 5 counted over levels 0 to 10 after the
		// restart.
		UserDataManager.Instance.LevelDataSave.SetLevelStarNum(3, 2);
		UserDataManager.Instance.LevelDataSave.SetLevelStarNum(4, 3);
		UserDataManager.Instance.LevelDataSave.SetLevelScores(3, 1234);
		UserItemManager.Instance.AddItem(UserItemManager.diamondId, 17);
		UserStatusManager.Instance.TryToSetClearedLevel(4);
		// The value 250, above 127, checks that bytes round-trip without a sign problem.
		UserStatusManager.Instance.SetIcon(new System.Collections.Generic.List<byte> { 1, 2, 250 });

		TestGame.Restart();
		Assert.Equal(5, UserDataManager.Instance.LevelDataSave.GetLevelStarCount(0, 10));
		Assert.Equal(1234, UserDataManager.Instance.LevelDataSave.GetLevelScores(3));
		Assert.Equal(17, UserItemManager.Instance.GetCount(UserItemManager.diamondId));
		Assert.Equal(4, UserStatusManager.Instance.GetClearedLevel());
		// The icon restored from its serialized form.
		UserStatusManager.Instance.SetIconData(UserStatusManager.Instance.GetIconData());
		Assert.Equal(new byte[] { 1, 2, 250 }, UserStatusManager.Instance.GetIcon());
	}

	[Fact]
	public void CloudSaveConflictShowsBothSidesAndKeepsTheRemoteCopy()
	{
		// A random id keeps saves left on the server by earlier runs from matching this account.
		string fbId = "fb" + Guid.NewGuid().ToString("N").Substring(0, 12);

		// Device A: level 5 and 30 diamonds, logged in on the loading scene.
		string dir = TestGame.NewDevice();
		UserStatusManager.Instance.TryToSetClearedLevel(5);
		UserItemManager.Instance.AddItem(UserItemManager.diamondId, 30);
		LoginOnLoadingScene(dir, fbId);
		// Device A's login uploads its save, so the test waits until the server holds one for the
		// account.
		Assert.True(Host.RunUntil(() => ServerSave(fbId) != null, 300));
		Assert.Equal(5, (int)ServerSave(fbId)["MaxLevel"]);

		// Device B: level 3 and 4 diamonds, same account: the server answers with its copy.
		dir = TestGame.NewDevice();
		UserStatusManager.Instance.TryToSetClearedLevel(3);
		UserItemManager.Instance.AddItem(UserItemManager.diamondId, 4);
		// Device B has a lower level and fewer diamonds, so its numbers on the sync screen differ
		// from the remote ones.
		LoadingScene scene = LoginOnLoadingScene(dir, fbId);
		// Frames keep pace with the clock, so the game's 5 s wait for the answer is real time.
		Assert.True(Host.RunUntil(() => Singleton<NetworkHost>.Instance.HaveRemoteData(), 300));
		// Play is pressed only after the remote data has arrived, so the menu finds the conflict.
		scene.Play.onClick.Invoke();
		Assert.Equal(UILoadLevelManager.MainMenuScene, SceneManager.LastLoadedScene);

		MenuScene map = MenuScene.Build();
		Host.Step();
		// The level texts carry a label before the number, while the diamond texts are bare
		// numbers.
		Assert.EndsWith(" 5", map.Sync.remoteLevel.text);
		Assert.EndsWith(" 3", map.Sync.localLevel.text);
		Assert.Equal("30", map.Sync.remoteDiamond.text);
		Assert.Equal("4", map.Sync.localDiamond.text);

		map.Sync.SelectRemote();
		// SelectRemote opens a confirmation, and only its Yes applies the remote copy.
		UIConfirmation confirm = UnityEngine.Object.FindObjectOfType<UIConfirmation>();
		confirm.Yes();
		Assert.Equal(5, UserStatusManager.Instance.GetClearedLevel());
		Assert.Equal(30, UserItemManager.Instance.GetCount(UserItemManager.diamondId));
		Assert.False(Singleton<NetworkHost>.Instance.HaveRemoteData());
		string dataId = UserStatusManager.Instance.GetDataId();
		// The chosen copy goes back to the server under the DataID now held locally.
		Assert.True(Host.RunUntil(() => (string)ServerSave(fbId)["DataID"] == dataId, 300));

		// After the restart the remote values are still there, so they were written to the device
		// save.
		TestGame.Restart();
		Assert.Equal(5, UserStatusManager.Instance.GetClearedLevel());
		Assert.Equal(30, UserItemManager.Instance.GetCount(UserItemManager.diamondId));
	}

	[Fact]
	public void AnUnchangedSaveIsUploadedOnceAndAChangedOneAgain()
	{
		TestGame.NewDevice();
		string fbId = "fb" + Guid.NewGuid().ToString("N").Substring(0, 12);
		UserStatusManager.Instance.SetCurrentUserFBId(fbId);
		NetworkHost.Instance.UploadAllUserData();
		Assert.True(Host.RunUntil(() => ServerSave(fbId) != null, 300));
		// The extra half second lets the first upload finish before the server copy is overwritten
		// directly.
		Host.RunFor(0.5f);

		// Another copy with this save's DataID: only an upload that reaches the server replaces it.
		var other = new JsonObject { ["UInfo"] = new JsonObject { ["UDID"] = fbId, ["DataID"] = UserStatusManager.Instance.GetDataId(), ["MaxLevel"] = 9 } };
		new HttpClient().PostAsync(TestGame.ServerUrl("save_user_data"), new StringContent(other.ToJsonString())).Result.EnsureSuccessStatusCode();
		// Nothing on the device changed since its last upload, so this call does not replace the
		// posted copy and MaxLevel stays 9.
		NetworkHost.Instance.UploadAllUserData();
		Host.RunFor(0.5f);
		Assert.Equal(9, (int)ServerSave(fbId)["MaxLevel"]);

		// The level change makes the save differ, so the next upload goes through and MaxLevel
		// becomes 2.
		UserStatusManager.Instance.TryToSetClearedLevel(2);
		NetworkHost.Instance.UploadAllUserData();
		Assert.True(Host.RunUntil(() => (int)ServerSave(fbId)["MaxLevel"] == 2, 300));
	}

	[Fact]
	public void NoticeBoardShowsTheNoticesInIdOrder()
	{
		TestGame.NewDevice();
		// Loads the game data that holds the notices the board lists.
		GDEDataManagerEx.InitData("assets/abbundlesource/gde_data");

		var root = new GameObject("SystemNotice");
		root.SetActive(false);
		var view = root.AddComponent<UISystemNoticeView>();
		view.grid = new GameObject("Grid").AddComponent<GridLayoutGroup>();
		view.grid.transform.SetParent(root.transform, false);
		// A leftover child of the grid; the final child count of 2 shows the view removes it
		// before filling.
		new GameObject("Old").transform.SetParent(view.grid.transform, false);

		GameObject cell = Host.CreatePrefab("NoticeCell");
		var cellView = cell.AddComponent<UISystemNoticeCell>();
		cellView.title = Child(cell, "Title").AddComponent<Text>();
		cellView.desc = Child(cell, "Desc").AddComponent<Text>();
		cellView.image = Child(cell, "Image").AddComponent<Image>();
		cellView.spriteArray = new System.Collections.Generic.List<Sprite> { new Sprite(), new Sprite(), new Sprite() };
		view.cellPrefab = cell;
		root.SetActive(true);
		// One frame lets the view, now active, build its cells.
		Host.Step();

		var cells = view.grid.GetComponentsInChildren<UISystemNoticeCell>();
		Assert.Equal(new[] { "Welcome", "New characters" }, Array.ConvertAll(cells, c => c.title.text));
		Assert.Equal(2, view.grid.transform.childCount);
	}

	// The loading scene run to its buttons, then the Login press with this device's Facebook account.
	static LoadingScene LoginOnLoadingScene(string dir, string fbId)
	{
		string settings = Path.Combine(dir, "fb.json");
		// WriteAllText needs the folder to exist.
		Directory.CreateDirectory(dir);
		File.WriteAllText(settings, new JsonObject
		{
			["user"] = new JsonObject { ["id"] = fbId, ["name"] = "Saver", ["picture"] = "http://127.0.0.1/pic.png" },
			["friends"] = new JsonArray(),
			["invitable_friends"] = new JsonArray(),
			["apprequests"] = new JsonArray(),
			["permissions"] = new JsonArray("public_profile", "user_friends"),
			["logged_in"] = false,
		}.ToJsonString());
		// Points the Facebook SDK at this file; with logged_in false, the login happens only on
		// the button press.
		FB.SettingsPath = settings;

		LoadingScene scene = LoadingScene.Build();
		// Waits up to 1500 for the loading scene to show its Login button before pressing it.
		Assert.True(Host.RunUntil(() => scene.Login.gameObject.activeInHierarchy, 1500));
		scene.Login.onClick.Invoke();
		Assert.Equal(fbId, UserStatusManager.Instance.GetCurrentUserFBId());
		return scene;
	}

	// The server stand-in's save for this account, or null.
	static JsonObject ServerSave(string fbId)
	{
		using (var http = new HttpClient())
		{
			string url = TestGame.ServerUrl("test/saves");
			// The answer is an object keyed by account id, so an account with no save gives null.
			var saves = JsonNode.Parse(http.GetStringAsync(url).Result) as JsonObject;
			return saves[fbId] as JsonObject;
		}
	}
}
