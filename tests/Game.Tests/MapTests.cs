/*
 * Drives the map scene from MenuScene through three flows: cells drawn from saved stars and
 * cleared levels and then entering an open level, a map reward collected once after its level is
 * cleared, and the second world unlocked with friends' help. Each test starts from a fresh device
 * and writes progress with Clear before building the map, because the map reads the save as it
 * starts. A Restart with GoToNextLevel set, followed by a new Map, stands for coming back from the
 * puzzle scene.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

// The map: worlds, level cells, entering a level, world unlocks and map rewards.
public class MapTests
{
	// The map with the pre-level view's pet cards.
	static MenuScene Map()
	{
		MenuScene scene = MenuScene.Build();
		scene.AddCards();
		return scene;
	}

	// A player who came through the loading scene (which sizes the save's lists) with levels cleared.
	static void Clear(int levels, int stars)
	{
		UserStatusManager.Instance.RefreshStatus();
		UserStatusManager.Instance.SetClearedLevel(levels);
		// Stars are written to every level from 1 through levels inclusive, so Clear(2, 0) gives
		// levels 1 and 2 zero stars each.
		for (int id = 1; id <= levels; id++)
			UserDataManager.Instance.LevelDataSave.SetLevelStarNum(id, stars);
	}

	[Fact]
	public void CellsShowSavedStarsAndTheOpenLevelStartsWhileALockedOneDoesNothing()
	{
		TestGame.NewDevice();
		Clear(2, 0);
		// These overwrite the zero stars Clear wrote, so levels 1 and 2 show different star
		// sprites.
		UserDataManager.Instance.LevelDataSave.SetLevelStarNum(1, 3);
		UserDataManager.Instance.LevelDataSave.SetLevelStarNum(2, 1);
		MenuScene scene = Map();

		// With two levels cleared, world 0 spawns its five cells and world 1 spawns none.
		Assert.Equal(5, scene.Worlds[0].GetComponentsInChildren<GameLevel>().Length);
		Assert.Empty(scene.Worlds[1].GetComponentsInChildren<GameLevel>());
		Assert.Equal("Map/star3", scene.Cell(1).starsImg.sprite.name);
		Assert.Equal("Map/star1", scene.Cell(2).starsImg.sprite.name);
		// Level 3 has no stars saved, so its star image is off and only its number shows.
		Assert.False(scene.Cell(3).starsImg.enabled);
		Assert.Equal("3", scene.Cell(3).numberText.GetComponent<Text>().text);
		Assert.Equal("Map/cleared", scene.Cell(2).TopImg.sprite.name);
		Assert.Equal("Map/open", scene.Cell(3).TopImg.sprite.name);
		Assert.Equal("Map/locked", scene.Cell(5).TopImg.sprite.name);
		// One step lets the ring effects settle: only the open level 3 keeps its ring on.
		Host.Step();
		Assert.Equal(new[] { false, false, true, false, false }, Enumerable.Range(1, 5).Select(id => scene.Cell(id).circleEffect.activeSelf));
		Assert.EndsWith(" 2", scene.SelfCell.levelText.text);

		// Tapping locked level 5 leaves the pre-level view closed.
		scene.Tap(5);
		Assert.False(scene.LoadLevelView.gameObject.activeSelf);

		scene.Tap(3);
		Assert.True(scene.LoadLevelView.gameObject.activeSelf);
		Assert.Equal("Level 3", scene.LoadLevelView.GetComponentInChildren<Text>().text);
		// The first card shows pet 1's icon.
		Assert.Equal("Pet/1", scene.Cards[0].icon.sprite.name);

		// The start checks the life; the puzzle scene charges it as the level starts (GameMain.CheckCost).
		UserItemManager.Instance.AddItem(UserItemManager.staminaId, 1);
		scene.StartButton.onClick.Invoke();
		Assert.Equal("GameMain", SceneManager.LastLoadedScene);
		Assert.Equal(1, UserItemManager.Instance.GetCount(UserItemManager.staminaId));
		// The start records level 3 as the last visited level.
		Assert.Equal(3, UserStatusManager.Instance.GetLastVisitedLevel());
		// FaderRoot is built inactive, so it being active shows the start began the scene change.
		Assert.True(scene.Main.FaderRoot.gameObject.activeSelf);
	}

	[Fact]
	public void AClearedLevelsMapRewardIsCollectedOnceAndBeforeThatItsChestShowsTheMessage()
	{
		TestGame.NewDevice();
		// Clear(3, 3) leaves level 4 open but not cleared, so its chest only shows the message and
		// no reward view opens.
		Clear(3, 3);
		MenuScene scene = Map();
		scene.Cell(4).ShowMapReward();
		Assert.Equal("Map_Reward_Des", Object.FindObjectOfType<UICommonPopup>().GetComponentInChildren<Text>().text);
		Assert.Null(Object.FindObjectOfType<UIMapReward>());

		// Back from clearing level 4: the icon moves on, then its reward view opens.
		int gold = UserItemManager.Instance.GetCount(UserItemManager.goldId);
		int diamonds = UserItemManager.Instance.GetCount(UserItemManager.diamondId);
		TestGame.Restart();
		// Restarting and clearing level 4 with GoToNextLevel set stands for coming back from a won
		// level 4.
		Clear(4, 3);
		GameLevelManager.Instance.GoToNextLevel = true;
		scene = Map();
		UIMapReward view = null;
		// The view is caught inside the condition; up to 200 steps allow the icon to move on
		// before the reward view appears.
		Assert.True(Host.RunUntil(() => (view = Object.FindObjectOfType<UIMapReward>()) != null, 200));
		Assert.EndsWith(" 4", scene.SelfCell.levelText.text);
		Assert.Equal("Gold and diamonds", view.desc.text);
		view.Close();
		// Closing the reward view credits 200 gold and 5 diamonds.
		Assert.Equal(gold + 200, UserItemManager.Instance.GetCount(UserItemManager.goldId));
		Assert.Equal(diamonds + 5, UserItemManager.Instance.GetCount(UserItemManager.diamondId));

		// A second return with nothing new: after 60 steps there is no reward view and gold is
		// unchanged, so the reward is paid once.
		TestGame.Restart();
		GameLevelManager.Instance.GoToNextLevel = true;
		Map();
		Host.Step(60);
		Assert.Null(Object.FindObjectOfType<UIMapReward>());
		Assert.Equal(gold + 200, UserItemManager.Instance.GetCount(UserItemManager.goldId));
	}

	[Fact]
	public void ANewWorldAsksForItsUnlockAndThreeFriendsHelpOpenItAndItsFirstLevel()
	{
		TestGame.NewDevice();
		// Five cleared levels finish the first world, so entering the map at level 5 needs world 1
		// unlocked.
		Clear(5, 2);
		MenuScene scene = Map();
		Assert.True(scene.Main.NeedUnlockEnteringMap(5));
		Assert.Empty(scene.Worlds[1].GetComponentsInChildren<GameLevel>());

		// Without friends' help the player is sent to ask friends through Facebook (no sign-in here).
		scene.Worlds[1].ShowUnLockUI();
		Assert.Empty(scene.Worlds[1].GetComponentsInChildren<GameLevel>());

		// Three helped friends are enough to unlock; the unlock empties the list.
		UserSocialManager.Instance.SocialSave.HelpedFriends.AddRange(new[] { "f1", "f2", "f3" });
		scene.Worlds[1].ShowUnLockUI();
		Assert.Equal(15, scene.Worlds[1].GetComponentsInChildren<GameLevel>().Length);
		Assert.Empty(UserSocialManager.Instance.SocialSave.HelpedFriends);
		Assert.False(scene.Main.NeedUnlockEnteringMap(5));
		// After the unlock the pre-level view opens for level 6 by itself, within 200 steps.
		Assert.True(Host.RunUntil(() => scene.LoadLevelView.gameObject.activeSelf, 200));
		Assert.Equal("Level 6", scene.LoadLevelView.GetComponentInChildren<Text>().text);
		Assert.Equal("Map/open", scene.Cell(6).TopImg.sprite.name);
	}
}
