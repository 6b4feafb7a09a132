/*
 * Builds the map scene in code for tests: the popup prefabs are registered and the ads object is
 * made if absent, then GameMenuMain's hierarchy is built under an inactive root, wired through
 * public fields or Host.SetField, and only then activated and stepped two frames. Tests set save
 * state first and build afterwards, since the scene reads it as it starts. Cell, Tap, View and
 * Open read the spawned hierarchy, while OpenClaw and FinishClaw drive the claw machine by
 * stepping frames until a condition holds.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static SceneObjects;

/// <summary>
/// The engine's part of the map scene ("MainMenu"): GameMenuMain's object with the objects its fields
/// reference (the tutorial world and world 1, the player's icon, the resource bar, the pre-level view
/// with its pet cards, the claw machine, the cloud save view), the pooled popups and the prefabs it
/// loads by name, and the ads object an earlier scene leaves alive. Build() starts it; AddHud() and
/// AddCards() add the parts only some tests want.
/// </summary>
public class MenuScene
{
	public GameMenuMain Main;
	public UIMapWorld[] Worlds = new UIMapWorld[2];
	public UIMapSelfCell SelfCell;
	public UIResourceTopMenu Bar;
	public Text Diamonds;
	public UILoadLevelView LoadLevelView;
	public Button StartButton;
	public List<UISkinSelector> Cards = new List<UISkinSelector>();
	public UILottory Lottory;
	public Button Free, Paid;
	public UISyncView Sync;

	public static MenuScene Build()
	{
		// The active scene name is the main menu's, so code that checks the current scene sees the
		// map.
		UnityEngine.SceneManagement.SceneManager.SetActiveSceneName(UILoadLevelManager.MainMenuScene);
		// An ads object from an earlier Build in the same test is kept, so only one exists.
		if (Object.FindObjectOfType<AdsUtility>() == null)
			new GameObject("AdsUtility").AddComponent<AdsUtility>();
		RegisterPrefabs();

		var s = new MenuScene();
		var root = new GameObject("GameMenuMain");
		// The root stays inactive while fields are wired, so Unity delays its components' Awake
		// and OnEnable until SetActive(true) below, when every reference is set.
		root.SetActive(false);
		s.Main = root.AddComponent<GameMenuMain>();
		Host.SetField(s.Main, "HiliteLayer", Child(root, "HiliteLayer").transform);
		Host.SetField(s.Main, "Pools", new List<GameObject>());
		s.Main.FaderLayer = Child(root, "FaderLayer").transform;
		// FaderRoot starts inactive; a level start is expected to show it.
		s.Main.FaderRoot = Child(root, "FaderRoot", false).transform;
		// Tests read these sprite names back from the cells' top and star images.
		s.Main.LevelSprites = new List<Sprite> { Art("Map/cleared"), Art("Map/open"), Art("Map/locked") };
		s.Main.StarSprites = new List<Sprite> { Art("Map/star1"), Art("Map/star2"), Art("Map/star3") };
		Child(root, "Tutorial").AddComponent<GameTutorialMain>();

		for (int w = 0; w < 2; w++)
		{
			GameObject go = Child(root, "World" + w);
			UIMapWorld world = go.AddComponent<UIMapWorld>();
			var cells = new List<Vector3>();
			// One position per level, 60 units apart from y=100: five levels give y = 100, 160,
			// 220, 280, 340.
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

		// The bar sits under MapHud so AddHud can put the HUD on its parent; it stays inactive
		// until its fields are set, then is switched on.
		GameObject bar = Child(Child(root, "MapHud"), "ResourceBar", false);
		s.Bar = bar.AddComponent<UIResourceTopMenu>();
		s.Bar.diamond = Child(bar, "Diamond").transform;
		// A Text on the diamond transform lets tests read the diamond count.
		s.Diamonds = s.Bar.diamond.gameObject.AddComponent<Text>();
		s.Bar.diamondIcon = Child(bar, "DiamondIcon");
		s.Bar.diamondVSpace = Child(bar, "DiamondVSpace");
		s.Bar.onSale = Child(bar, "OnSale");
		s.Bar.fillLifeEffect = Child(bar, "FillLifeEffect", false);
		bar.SetActive(true);

		GameObject view = Child(root, "LoadLevelView", false);
		s.LoadLevelView = Popup<UILoadLevelView>(view);
		s.StartButton = Child(view, "Start").AddComponent<Button>();
		s.LoadLevelView.startLevleBtn = s.StartButton;
		s.LoadLevelView.buttons = new List<Button> { s.StartButton };
		// The Start button calls StartLevel, so invoking its onClick matches a press.
		s.StartButton.onClick.AddListener(s.LoadLevelView.StartLevel);
		Host.SetField(s.LoadLevelView, "levelText", Child(view, "LevelText").AddComponent<Text>());
		s.Main.LoadLevelView = s.LoadLevelView;

		GameObject lottory = Child(root, "LottoryView", false);
		s.Lottory = lottory.AddComponent<UILottory>();
		s.Free = Child(lottory, "Free").AddComponent<Button>();
		s.Paid = Child(lottory, "Paid").AddComponent<Button>();
		// Free and Paid buttons call PlayFree and PlayPaid, as pressing them would.
		s.Free.onClick.AddListener(s.Lottory.PlayFree);
		s.Paid.onClick.AddListener(s.Lottory.PlayPaid);
		Host.SetField(s.Lottory, "freeBtn", s.Free);
		Host.SetField(s.Lottory, "paidBtn", s.Paid);
		Host.SetField(s.Lottory, "freeLeft", Child(lottory, "FreeLeft").AddComponent<Text>());
		s.Main.LottoryView = s.Lottory;

		GameObject sync = Child(root, "SyncView", false);
		s.Sync = Popup<UISyncView>(sync);
		s.Sync.remoteLevel = Child(sync, "RemoteLevel").AddComponent<Text>();
		s.Sync.remoteDiamond = Child(sync, "RemoteDiamond").AddComponent<Text>();
		s.Sync.localLevel = Child(sync, "LocalLevel").AddComponent<Text>();
		s.Sync.localDiamond = Child(sync, "LocalDiamond").AddComponent<Text>();
		s.Main.SyncView = s.Sync;

		root.SetActive(true);
		// Two frames let start-up code run before the test reads the scene.
		Host.Step(2);
		return s;
	}

	/// <summary>
	/// The map's HUD over the resource bar: it counts the lives up while the map is up.
	/// </summary>
	public void AddHud()
	{
		// The HUD is added to MapHud, the bar's parent; topMenu is set before the following Step,
		// so the HUD's first frame sees it.
		Main.mapHud = Bar.transform.parent.gameObject.AddComponent<UIMapHud>();
		Main.mapHud.topMenu = Bar;
		Host.Step();
	}

	/// <summary>
	/// The pre-level view's three pet cards (they read the player's lists the loading scene sizes).
	/// </summary>
	public void AddCards()
	{
		// Must run after Build, since the cards go under LoadLevelView; skinSelectors gets the
		// Cards list itself.
		for (int i = 0; i < 3; i++)
			Cards.Add(Card(Child(LoadLevelView.gameObject, "Card" + i)));
		Host.SetField(LoadLevelView, "skinSelectors", Cards);
	}

	// ---- reading and using it ----

	public GameLevel Cell(int levelId)
	{
		// Only spawned cells are searched, so a level in a still-locked world gives null and Tap
		// on it throws.
		foreach (UIMapWorld world in Worlds)
			foreach (GameLevel level in world.GetComponentsInChildren<GameLevel>())
				if (level.Id == levelId)
					return level;
		return null;
	}

	public void Tap(int levelId)
	{
		// Passing true finds the button even while it is inactive.
		Cell(levelId).GetComponentInChildren<Button>(true).onClick.Invoke();
	}

	/// <summary>
	/// The popup of that name (or path) spawned on the highlight layer, open or not.
	/// </summary>
	public GameObject View(string name)
	{
		// Find takes a name or slash path under the highlight layer; View asserts the popup exists
		// whether open or closed, unlike Open, which gives null when missing or inactive.
		Transform t = Main.GetHighlightLayer().Find(name);
		Assert.NotNull(t);
		return t.gameObject;
	}

	/// <summary>
	/// The component T of the popup of that name (or path) when it is open, else null.
	/// </summary>
	public T Open<T>(string name) where T : Component
	{
		Transform t = Main.GetHighlightLayer().Find(name);
		return t != null && t.gameObject.activeInHierarchy ? t.GetComponent<T>() : null;
	}

	/// <summary>
	/// FindObjectOfType skips inactive objects, so this is null once the message popup closes.
	/// </summary>
	public UICommonPopup Popup { get { return Object.FindObjectOfType<UICommonPopup>(); } }

	public void OpenClaw()
	{
		Main.ShowLottoryView(true);
		// Waits up to 60 steps for the claw view to become active.
		Assert.True(Host.RunUntil(() => Lottory.gameObject.activeInHierarchy, 60));
	}

	// Closes each reward popup until the claw is over.
	public void FinishClaw()
	{
		// Each step confirms any open popup; it ends, within 600 steps, once no unfinished claw
		// reward id (negative) is left and no popup is showing.
		Assert.True(Host.RunUntil(() =>
		{
			if (Popup != null)
				Popup.OK();
			return UserStatusManager.Instance.GetUnfinishedClawRewardId() < 0 && Popup == null;
		}, 600));
	}

	// ---- prefabs ----

	static void RegisterPrefabs()
	{
		// The level cell and pooled popups go to PoolBoss; the shield, reward and skin views are
		// registered under the UI/Menu paths they are loaded by.
		PoolBoss.AddPrefab(LevelCell());
		UICommonPopup message = Popup<UICommonPopup>(Host.CreatePrefab("CommonPopUpView"));
		Host.SetField(message, "messageText", Child(message.gameObject, "Message").AddComponent<Text>());
		Host.SetField(message, "rewardGrid", Child(message.gameObject, "Grid").transform);
		// The reward item prefab is passed as its UIRewardItem component.
		Host.SetField(message, "rewardItemPrefab", RewardItem());
		PoolBoss.AddPrefab(message.gameObject);
		PoolBoss.AddPrefab(Popup<UIConfirmation>(Host.CreatePrefab("ConfirmationView")).gameObject);
		PoolBoss.AddPrefab(Popup<UIDiamondView>(Host.CreatePrefab("DiamondView")).gameObject);
		UIRestoreLifeView life = Popup<UIRestoreLifeView>(Host.CreatePrefab("RestoreLifeView"));
		life.price = Child(life.gameObject, "Price").AddComponent<Text>();
		life.adGroup = Child(life.gameObject, "AdGroup");
		// Particles start inactive.
		life.particleGroup = Child(life.gameObject, "Particles", false);
		PoolBoss.AddPrefab(life.gameObject);

		Host.RegisterPrefab("UI/Menu/BlockInputShield", Host.CreatePrefab("BlockInputShield"));
		UIMapReward reward = Popup<UIMapReward>(Host.CreatePrefab("MapRewardView"));
		reward.desc = Child(reward.gameObject, "Desc").AddComponent<Text>();
		reward.skinGroup = Child(reward.gameObject, "Skin");
		reward.gainText = Child(reward.skinGroup, "Gain").AddComponent<Text>();
		reward.notGainText = Child(reward.skinGroup, "NotGain").AddComponent<Text>();
		reward.charName = Child(reward.skinGroup, "Name").AddComponent<Text>();
		reward.itemGroup = Child(reward.gameObject, "Items");
		reward.itemText = Child(reward.itemGroup, "Text").AddComponent<Text>();
		Host.RegisterPrefab("UI/Menu/MapRewardView", reward.gameObject);
		UISkinCollectionView skins = Popup<UISkinCollectionView>(Host.CreatePrefab("SkinCollectionView"));
		skins.name = Child(skins.gameObject, "Name").AddComponent<Text>();
		skins.desc = Child(skins.gameObject, "Desc").AddComponent<Text>();
		skins.petGroup = Child(skins.gameObject, "Pet");
		skins.okButton = Child(skins.gameObject, "OK").AddComponent<Button>();
		skins.closeButton = Child(skins.gameObject, "Close").AddComponent<Button>();
		Host.RegisterPrefab("UI/Menu/SkinCollectionView", skins.gameObject);
	}

	// The level cell: its button, number, stars, top, and under a group the culling switches, its
	// ring, unlock effect and friend avatar.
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
		GameObject effects = Child(prefab, "Effects");
		cell.circleEffect = Child(effects, "Circle");
		cell.unlockEffect = Child(effects, "Unlock");
		cell.friendProgress = Child(effects, "Friend");
		cell.friendImage = Child(cell.friendProgress, "Picture").AddComponent<Image>();
		return prefab;
	}

	static UIRewardItem RewardItem()
	{
		GameObject root = Host.CreatePrefab("RewardItem");
		UIRewardItem item = root.AddComponent<UIRewardItem>();
		item.Background = Child(root, "Bg").AddComponent<Image>();
		item.CharImage = Child(root, "Char").AddComponent<Image>();
		item.ItemImage = Child(root, "Item").AddComponent<Image>();
		item.DiamondImage = Child(root, "Diamond").AddComponent<Image>();
		item.SkinCoinImage = Child(root, "Coin").AddComponent<Image>();
		item.CouponImage = Child(root, "Coupon").AddComponent<Image>();
		item.PackageImage = Child(root, "Package").AddComponent<Image>();
		item.RewardNumber = Child(root, "Number").AddComponent<Text>();
		item.DescButton = Child(root, "Desc").AddComponent<Button>();
		// Three null sprites per list let lookups at index 0 to 2 stay in range and give null
		// sprites.
		item.CharSprites = new List<Sprite> { null, null, null };
		item.ItemSprites = new List<Sprite> { null, null, null };
		item.CouponSprites = new List<Sprite> { null, null, null };
		return item;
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
		card.animationGroup = Child(go, "Unlocking", false);
		card.unlockSprite = Art("Pet/locked");
		card.iconSprites = new List<Sprite> { Art("Pet/1"), Art("Pet/2"), Art("Pet/3") };
		card.iconPositions = new List<Vector3> { Vector3.zero, Vector3.zero, Vector3.zero };
		// Highlights share the icon lists themselves, so both read the same three sprites and
		// positions.
		card.highlightSprites = card.iconSprites;
		card.highlightLocations = card.iconPositions;
		return card;
	}

	static Sprite Art(string path)
	{
		// Resources.Load returns null when no sprite is at the path.
		return Resources.Load<Sprite>(path);
	}
}
