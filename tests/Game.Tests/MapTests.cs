using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

// Job 7: the map: worlds, level cells, entering a level, world unlocks and map rewards.
public class MapTests
{
	// The menu scene: GameMenuMain, the tutorial world (levels 1-5) and world 1 (levels 6-20), the
	// player's icon, the pre-level view with its pet cards, the level cell in the pool, the map
	// reward view and the message popup.
	class MenuScene
	{
		public GameMenuMain Main;
		public UILoadLevelView LoadLevelView;
		public Button StartButton;
		public List<UISkinSelector> Cards = new List<UISkinSelector>();
		public UIMapWorld[] Worlds = new UIMapWorld[2];
		public UIMapSelfCell SelfCell;

		public static MenuScene Build()
		{
			SceneManager.SetActiveSceneName("MainMenu");
			var s = new MenuScene();
			new GameObject("GameTutorialMain").AddComponent<GameTutorialMain>();

			var root = new GameObject("GameMenuMain");
			root.SetActive(false);
			s.Main = root.AddComponent<GameMenuMain>();
			Host.SetField(s.Main, "HiliteLayer", Child(root, "HiliteLayer").transform);
			Host.SetField(s.Main, "Pools", new List<GameObject>());
			s.Main.FaderLayer = Child(root, "FaderLayer").transform;
			s.Main.FaderRoot = Child(root, "FaderRoot").transform;
			s.Main.FaderRoot.gameObject.SetActive(false);
			s.Main.LevelSprites = new List<Sprite> { Art("Map/cleared"), Art("Map/open"), Art("Map/locked") };
			s.Main.StarSprites = new List<Sprite> { Art("Map/star1"), Art("Map/star2"), Art("Map/star3") };

			PoolBoss.AddPrefab(LevelCell());
			PoolBoss.AddPrefab(MessagePopup());
			Host.RegisterPrefab("UI/Menu/MapRewardView", RewardPrefab());

			for (int w = 0; w < 2; w++)
			{
				GameObject go = Child(root, "World" + w);
				UIMapWorld world = go.AddComponent<UIMapWorld>();
				var cells = new List<Vector3>();
				for (int i = 0; i < GameLevelManager.Instance.GetLevelCountOnWorld(w); i++)
					cells.Add(new Vector3(100f, 100f + 60f * i, 0f));
				Host.SetField(world, "worldNum", w);
				Host.SetField(world, "LevelList", cells);
				Host.SetField(world, "LevelLayer", (RectTransform)Child(go, "Levels").transform);
				s.Worlds[w] = world;
				s.Main.Worlds.Add(world);
			}

			GameObject self = Child(root, "SelfCell");
			s.SelfCell = self.AddComponent<UIMapSelfCell>();
			s.SelfCell.levelText = Child(self, "Level").AddComponent<Text>();
			s.SelfCell.charImage = Child(self, "Char").AddComponent<Image>();
			s.Main.SelfCell = s.SelfCell;

			GameObject view = Child(root, "LoadLevelView");
			s.LoadLevelView = Popup<UILoadLevelView>(view);
			s.StartButton = Child(view, "Start").AddComponent<Button>();
			s.LoadLevelView.startLevleBtn = s.StartButton;
			s.LoadLevelView.buttons = new List<Button> { s.StartButton };
			s.StartButton.onClick.AddListener(s.LoadLevelView.StartLevel);
			Host.SetField(s.LoadLevelView, "levelText", Child(view, "LevelText").AddComponent<Text>());
			for (int i = 0; i < 3; i++)
				s.Cards.Add(Card(Child(view, "Card" + i)));
			Host.SetField(s.LoadLevelView, "skinSelectors", s.Cards);
			view.SetActive(false);
			s.Main.LoadLevelView = s.LoadLevelView;

			root.SetActive(true);
			Host.Step();
			return s;
		}

		public GameLevel Cell(int levelId)
		{
			foreach (UIMapWorld world in Worlds)
				foreach (GameLevel level in world.GetComponentsInChildren<GameLevel>())
					if (level.Id == levelId)
						return level;
			return null;
		}

		public void Tap(int levelId)
		{
			Cell(levelId).GetComponentInChildren<Button>(true).onClick.Invoke();
		}

		// The level cell prefab: its button, number, stars, top, ring, unlock effect and friend avatar.
		static GameObject LevelCell()
		{
			GameObject prefab = Host.CreatePrefab("GameLevel");
			Child(prefab, "Button").AddComponent<Button>();
			GameLevel cell = prefab.AddComponent<GameLevel>();
			GameObject number = Child(prefab, "Number");
			number.AddComponent<Text>();
			number.AddComponent<Shadow>();
			cell.numberText = number.transform;
			cell.starsImg = Child(prefab, "Stars").AddComponent<Image>();
			cell.TopImg = Child(prefab, "Top").AddComponent<Image>();
			cell.circleEffect = Child(prefab, "Circle");
			cell.unlockEffect = Child(prefab, "Unlock");
			cell.friendProgress = Child(prefab, "Friend");
			cell.friendImage = Child(cell.friendProgress, "Picture").AddComponent<Image>();
			return prefab;
		}

		static GameObject MessagePopup()
		{
			GameObject prefab = Host.CreatePrefab("CommonPopUpView");
			UICommonPopup popup = Popup<UICommonPopup>(prefab);
			Host.SetField(popup, "messageText", Child(prefab, "Message").AddComponent<Text>());
			return prefab;
		}

		static GameObject RewardPrefab()
		{
			GameObject prefab = Host.CreatePrefab("MapRewardView");
			UIMapReward view = Popup<UIMapReward>(prefab);
			view.desc = Child(prefab, "Desc").AddComponent<Text>();
			view.skinGroup = Child(prefab, "Skin");
			view.gainText = Child(view.skinGroup, "Gain").AddComponent<Text>();
			view.notGainText = Child(view.skinGroup, "NotGain").AddComponent<Text>();
			view.charName = Child(view.skinGroup, "Name").AddComponent<Text>();
			view.itemGroup = Child(prefab, "Items");
			view.itemText = Child(view.itemGroup, "Text").AddComponent<Text>();
			return prefab;
		}

		// A pet card: the button to pick it, its icon, price, highlight and unlock animation group.
		static UISkinSelector Card(GameObject go)
		{
			UISkinSelector card = go.AddComponent<UISkinSelector>();
			card.mainGroup = Child(go, "Main");
			card.mainGroup.AddComponent<Button>();
			card.icon = Child(go, "Icon").AddComponent<Image>();
			card.price = Child(go, "Price").AddComponent<Text>();
			card.currency = Child(go, "Currency").AddComponent<Image>();
			card.free = Child(go, "Free").AddComponent<Image>();
			card.highlight = Child(go, "Highlight").AddComponent<Image>();
			card.animationGroup = Child(go, "Unlocking");
			card.animationGroup.SetActive(false);
			card.unlockSprite = Art("Pet/locked");
			card.iconSprites = new List<Sprite> { Art("Pet/1"), Art("Pet/2"), Art("Pet/3") };
			card.iconPositions = new List<Vector3> { Vector3.zero, Vector3.zero, Vector3.zero };
			card.highlightSprites = card.iconSprites;
			card.highlightLocations = card.iconPositions;
			return card;
		}

		// A popup: a canvas group, and the enter and close tweens whose close ends in PostClose.
		static T Popup<T>(GameObject go) where T : UIMoveAnimationView
		{
			go.AddComponent<CanvasGroup>();
			GameObject anim = Child(go, "Anim");
			DOTweenAnimation enter = anim.AddComponent<DOTweenAnimation>();
			DOTweenAnimation close = anim.AddComponent<DOTweenAnimation>();
			T view = go.AddComponent<T>();
			view.enterAnimation = enter;
			close.onComplete.AddListener(view.PostClose);
			return view;
		}

		static Sprite Art(string path)
		{
			return Resources.Load<Sprite>(path);
		}
	}

	static GameObject Child(GameObject parent, string name)
	{
		var go = new GameObject(name);
		go.transform.SetParent(parent.transform, false);
		return go;
	}

	// A player who came through the loading scene (which sizes the save's lists) with levels cleared.
	static void Clear(int levels, int stars)
	{
		UserStatusManager.Instance.RefreshStatus();
		UserStatusManager.Instance.SetClearedLevel(levels);
		for (int id = 1; id <= levels; id++)
			UserDataManager.Instance.LevelDataSave.SetLevelStarNum(id, stars);
	}

	[Fact]
	public void CellsShowSavedStarsAndTheOpenLevelStartsWhileALockedOneDoesNothing()
	{
		TestGame.NewDevice();
		Clear(2, 0);
		UserDataManager.Instance.LevelDataSave.SetLevelStarNum(1, 3);
		UserDataManager.Instance.LevelDataSave.SetLevelStarNum(2, 1);
		MenuScene scene = MenuScene.Build();

		Assert.Equal(5, scene.Worlds[0].GetComponentsInChildren<GameLevel>().Length);
		Assert.Empty(scene.Worlds[1].GetComponentsInChildren<GameLevel>());
		Assert.Equal("Map/star3", scene.Cell(1).starsImg.sprite.name);
		Assert.Equal("Map/star1", scene.Cell(2).starsImg.sprite.name);
		Assert.False(scene.Cell(3).starsImg.enabled);
		Assert.Equal("3", scene.Cell(3).numberText.GetComponent<Text>().text);
		Assert.Equal("Map/cleared", scene.Cell(2).TopImg.sprite.name);
		Assert.Equal("Map/open", scene.Cell(3).TopImg.sprite.name);
		Assert.Equal("Map/locked", scene.Cell(5).TopImg.sprite.name);
		Assert.True(scene.Cell(3).circleEffect.activeSelf);
		Assert.EndsWith(" 2", scene.SelfCell.levelText.text);

		scene.Tap(5);
		Assert.False(scene.LoadLevelView.gameObject.activeSelf);

		scene.Tap(3);
		Assert.True(scene.LoadLevelView.gameObject.activeSelf);
		Assert.Equal("Level 3", scene.LoadLevelView.GetComponentInChildren<Text>().text);
		Assert.Equal("Pet/1", scene.Cards[0].icon.sprite.name);

		// The start checks the life; the puzzle scene charges it as the level starts (GameMain.CheckCost).
		UserItemManager.Instance.AddItem(UserItemManager.staminaId, 1);
		scene.StartButton.onClick.Invoke();
		Assert.Equal("GameMain", SceneManager.LastLoadedScene);
		Assert.Equal(1, UserItemManager.Instance.GetCount(UserItemManager.staminaId));
		Assert.Equal(3, UserStatusManager.Instance.GetLastVisitedLevel());
		Assert.True(scene.Main.FaderRoot.gameObject.activeSelf);
	}

	[Fact]
	public void AClearedLevelsMapRewardIsCollectedOnceAndBeforeThatItsChestShowsTheMessage()
	{
		TestGame.NewDevice();
		Clear(3, 3);
		MenuScene scene = MenuScene.Build();
		scene.Cell(4).ShowMapReward();
		Assert.Equal("Map_Reward_Des", Object.FindObjectOfType<UICommonPopup>().GetComponentInChildren<Text>().text);
		Assert.Null(Object.FindObjectOfType<UIMapReward>());

		// Back from clearing level 4: the icon moves on, then its reward view opens.
		int gold = UserItemManager.Instance.GetCount(UserItemManager.goldId);
		int diamonds = UserItemManager.Instance.GetCount(UserItemManager.diamondId);
		TestGame.Restart();
		Clear(4, 3);
		GameLevelManager.Instance.GoToNextLevel = true;
		scene = MenuScene.Build();
		UIMapReward view = null;
		Assert.True(Host.RunUntil(() => (view = Object.FindObjectOfType<UIMapReward>()) != null, 200));
		Assert.EndsWith(" 4", scene.SelfCell.levelText.text);
		Assert.Equal("Gold and diamonds", view.desc.text);
		view.Close();
		Assert.Equal(gold + 200, UserItemManager.Instance.GetCount(UserItemManager.goldId));
		Assert.Equal(diamonds + 5, UserItemManager.Instance.GetCount(UserItemManager.diamondId));

		TestGame.Restart();
		GameLevelManager.Instance.GoToNextLevel = true;
		MenuScene.Build();
		Host.Step(60);
		Assert.Null(Object.FindObjectOfType<UIMapReward>());
		Assert.Equal(gold + 200, UserItemManager.Instance.GetCount(UserItemManager.goldId));
	}

	[Fact]
	public void ANewWorldAsksForItsUnlockAndThreeFriendsHelpOpenItAndItsFirstLevel()
	{
		TestGame.NewDevice();
		Clear(5, 2);
		MenuScene scene = MenuScene.Build();
		Assert.True(scene.Main.NeedUnlockEnteringMap(5));
		Assert.Empty(scene.Worlds[1].GetComponentsInChildren<GameLevel>());

		// Without friends' help the player is sent to ask friends through Facebook (no sign-in here).
		scene.Worlds[1].ShowUnLockUI();
		Assert.Empty(scene.Worlds[1].GetComponentsInChildren<GameLevel>());

		UserSocialManager.Instance.SocialSave.HelpedFriends.AddRange(new[] { "f1", "f2", "f3" });
		scene.Worlds[1].ShowUnLockUI();
		Assert.Equal(15, scene.Worlds[1].GetComponentsInChildren<GameLevel>().Length);
		Assert.Empty(UserSocialManager.Instance.SocialSave.HelpedFriends);
		Assert.False(scene.Main.NeedUnlockEnteringMap(5));
		Assert.True(Host.RunUntil(() => scene.LoadLevelView.gameObject.activeSelf, 200));
		Assert.Equal("Level 6", scene.LoadLevelView.GetComponentInChildren<Text>().text);
		Assert.Equal("Map/open", scene.Cell(6).TopImg.sprite.name);
	}
}
