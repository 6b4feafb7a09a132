using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using static SceneObjects;

/// <summary>
/// The engine's part of the puzzle scene ("GameMain"): GameMain's object with the objects its fields
/// reference, the prefabs the game spawns by name, and the animation events its clips would send.
/// Start(level) = Load(level) (builds it; more node prefabs may be added then with AddNode) + Begin()
/// (GameMain.Start and the target intro, until the board takes taps). Then Tap(x, y) and Settle();
/// Node, Group, MovesLeft, TargetLeft and Counter read the board; the views are fields. Reload() is
/// the scene loaded again after the game asked for it (a retry). (0, 0) is the top left cell.
/// </summary>
public class LevelScene
{
	public GameMain Main;
	public GameObject Root;
	public UIFailView Fail;
	public UIPlusStepView PlusStep;
	public UIPuzzleGameEnd End;
	public UIPuzzleGamePause Pause;
	public UILoadLevelView LoadLevel;
	public UIGameTargeting Targeting;
	public UIPuzzleHub Hub;
	public UIBattleItemView BattleItem;

	static readonly string[] Colours = { "Blue", "Red", "Yellow", "Green", "Purple", "Orange" };

	public static LevelScene Start(int level)
	{
		LevelScene scene = Load(level);
		scene.Begin();
		return scene;
	}

	/// <summary>
	/// The scene as loaded for a level: the player's last visited level is the one GameMain plays.
	/// </summary>
	public static LevelScene Load(int level)
	{
		UserStatusManager.Instance.SetLastVisitedLevel(level);
		UnityEngine.SceneManagement.SceneManager.SetActiveSceneName(UILoadLevelManager.PuzzleScene);
		// Kept from the earlier scenes (DontDestroyOnLoad): the ads object, started before a view asks it.
		if (UnityEngine.Object.FindObjectOfType<AdsUtility>() == null)
			new GameObject("AdsUtility").AddComponent<AdsUtility>();
		var scene = new LevelScene();
		scene.Build();
		return scene;
	}

	/// <summary>
	/// Activates the scene and runs GameMain.Start and the target intro until taps are taken.
	/// </summary>
	public void Begin()
	{
		Root.SetActive(true);
		Settle();
	}

	/// <summary>
	/// The game loaded the puzzle scene again (a retry): the old scene goes, a new one starts.
	/// </summary>
	public LevelScene Reload()
	{
		UnityEngine.Object.Destroy(Root);
		return Start(UserStatusManager.Instance.GetLastVisitedLevel());
	}

	// ---- play ----

	public PuzzleSceneInstance Board { get { return Main.GetScene(); } }

	public PuzzleNodeInstance Node(int x, int y)
	{
		return Board.GetBlock(x, y).StayingNode;
	}

	public int MovesLeft { get { return Main.Level.GetLimitCounter(GameMain.LimitType.Move); } }

	/// <summary>
	/// Pieces still needed for the level's target i (what its counter shows).
	/// </summary>
	public int TargetLeft(int i)
	{
		return Main.Level.GetTargetCounter(i);
	}

	/// <summary>
	/// The number target i's counter at the top of the screen shows.
	/// </summary>
	public string Counter(int i)
	{
		return Main.PuzzleCounterRoot.GetChild(i).GetComponentInChildren<Text>().text;
	}

	/// <summary>
	/// The nodes a tap at (x, y) would pop, or an empty list when it pops nothing.
	/// </summary>
	public List<PuzzleNodeInstance> Group(int x, int y)
	{
		PuzzleNodeInstance node = Node(x, y);
		if (node == null || node.StayingBlock == null)
			return new List<PuzzleNodeInstance>();
		var group = new PuzzlePopGroupClick(node);
		return group.CanPop() ? group.PopList : new List<PuzzleNodeInstance>();
	}

	/// <summary>
	/// A finger down and up on the node at (x, y), through the node view's pointer handlers.
	/// </summary>
	public void Tap(int x, int y)
	{
		GamePuzzleNode view = Node(x, y).SceneNode;
		var e = new PointerEventData(EventSystem.current) { position = view.transform.position, pointerEnter = view.gameObject };
		view.OnPointerDown(e);
		view.OnPointerUp(e);
	}

	/// <summary>
	/// Runs frames until the board is idle and takes taps, or the game has left play.
	/// </summary>
	public void Settle()
	{
		Host.Step();
		bool done = Host.RunUntil(() =>
		{
			if (Main.IsGameRunning())
				mPlayed = true;
			return Main.CanPlayerClick() || (mPlayed && !Main.IsGameRunning());
		}, 3000);
		if (!done)
			throw new TimeoutException("The board did not settle (state " + Main.State + ").");
	}

	bool mPlayed;

	// ---- the scene ----

	void Build()
	{
		Root = new GameObject("GameMain");
		Root.SetActive(false);
		Transform root = Root.transform;
		Main = Root.AddComponent<GameMain>();
		Main.CurrentSceneType = UnityScene.SceneType.GamePuzzleMain;
		// The scene plays the player's last visited level.
		Main.ForceLevel = 0;
		Main.petPrefabName = "Character_cat";
		Main.FaderLayer = Child(root, "FaderLayer", false).transform;
		Host.SetField(Main, "HiliteLayer", Child(root, "HiliteLayer").transform);
		Host.SetField(Main, "Pools", new List<GameObject>());
		Host.SetField(Main, "BGDarker", Child(root, "BGDarker", false).AddComponent<Image>());
		Host.SetField(Main, "BGDarkerPan", Child(root, "BGDarkerPan", false).AddComponent<Image>());
		Host.SetField(Main, "BG", Child(root, "BG").AddComponent<RawImage>());
		Host.SetField(Main, "RainbowGift", Child(root, "RainbowGift", false));
		Host.SetField(Main, "ShuffleIndicate", Child(root, "ShuffleIndicate", false));
		for (int i = 0; i < 15; ++i)
			Main.BlockEdgeArray.Add(Resources.Load<Sprite>("Puzzle/BlockEdge" + i));
		Main.SFXCombo = new[] { Resources.Load<AudioClip>("Sound/Combo") };

		// Layers
		Main.PanBelowLayer = Child(root, "PanBelowLayer").transform;
		Main.OverLay = Child(root, "OverLay").transform;
		Main.NodeLayer = Child(root, "NodeLayer").transform;
		Main.NodeMoveRoot = Child(Main.NodeLayer, "NodeMoveRoot").transform;
		Main.NodeMoveRoot.gameObject.AddComponent<Animator>();
		Main.PanLayer = Child(Main.NodeMoveRoot, "PanLayer").transform;
		Main.PuzzleSceneRoot = Child(Main.NodeMoveRoot, "PuzzleSceneRoot").transform;
		Main.PuzzleSceneRoot.gameObject.AddComponent<GamePuzzleScene>();
		Main.NodeMask = Child(Main.NodeMoveRoot, "NodeMask").AddComponent<Image>();
		// One row object per board row, for the largest board.
		for (int y = 0; y < 11; ++y)
			Child(Main.NodeMask.transform, "Row" + y);
		Main.NodeUpperLayer = Child(root, "NodeUpperLayer").transform;
		Main.PanUpperLayer = Child(root, "PanUpperLayer").transform;
		Main.OverlayUpperLayer = Child(root, "OverlayUpperLayer").transform;
		Main.TopLayer = Child(root, "TopLayer").transform;
		Child(Main.TopLayer, "Effects");
		Child(Main.TopLayer, "ScoreText");
		Main.MenuPopUpLayer = Child(root, "MenuPopUpLayer").transform;
		Main.UltraTopLayer = Child(root, "UltraTopLayer").transform;
		Main.TopGenerationRoot = Child(root, "TopGenerationRoot").transform;
		Main.PuzzleItems = Child(root, "PuzzleItems").transform;
		Main.CharacterRoot = Child(root, "CharacterRoot").transform;
		Main.LastBounsEffStartPoint = Child(root, "LastBounsEffStartPoint").transform;
		Main.PuzzleCounterRoot = Child(root, "PuzzleCounterRoot").transform;
		Main.PuzzleCounterTopPrefeb = Main.PuzzleCounterPrefeb = CounterPrefab();
		Main.AllyCD = Child(root, "AllyCD").AddComponent<UIAllyCD>();

		// Hub: the bottom bar's hide clip ends with BottomHideFinish.
		Hub = Child(root, "PuzzleHub").AddComponent<UIPuzzleHub>();
		Hub.gameObject.AddComponent<Animator>();
		Hub.puzzleBottom = Child(Hub.transform, "Bottom");
		Hub.pauseButton = Child(Hub.transform, "PauseButton");
		ClipEvents.On(Hub.gameObject, "HideBottom", true, 0.5f, Hub.BottomHideFinish);
		Main.puzzleHub = Hub;

		// Target intro: its show clip ends with OnTargetInComplete, its hide clip with OnTargetOutComplete.
		Targeting = Child(root, "GameTargeting").AddComponent<UIGameTargeting>();
		Targeting.gameObject.AddComponent<Animator>();
		Host.SetField(Targeting, "Mask", Child(Targeting.transform, "Mask").AddComponent<Image>());
		Child(Targeting.transform, "Grid").AddComponent<GridLayoutGroup>();
		ClipEvents.On(Targeting.gameObject, "bShow", true, 0.5f, Targeting.OnTargetInComplete);
		ClipEvents.On(Targeting.gameObject, "bShow", false, 0.5f, Targeting.OnTargetOutComplete);
		Main.GameTargeting = Targeting;

		// Popup views
		Transform menu = Main.MenuPopUpLayer;
		Fail = Popup<UIFailView>(Child(menu, "FailView", false));
		Host.SetField(Fail, "tips", new List<GameObject> { Child(Fail.transform, "TipSkin"), Child(Fail.transform, "TipPlusFive"), Child(Fail.transform, "TipItem") });
		Main.PuzzleGameFail = Fail;
		PlusStep = Popup<UIPlusStepView>(Child(menu, "PlusStepView", false));
		Host.SetField(PlusStep, "price", Child(PlusStep.transform, "Price").AddComponent<Text>());
		Host.SetField(PlusStep, "adGroup", Child(PlusStep.transform, "AdGroup"));
		Main.PlusStepView = PlusStep;
		BattleItem = Popup<UIBattleItemView>(Child(menu, "BattleItemView", false));
		Main.battleItemView = BattleItem;
		LoadLevel = Popup<UILoadLevelView>(Child(menu, "LoadLevelView", false));
		LoadLevel.startLevleBtn = Child(LoadLevel.transform, "Start").AddComponent<Button>();
		Host.SetField(LoadLevel, "levelText", Child(LoadLevel.transform, "Level").AddComponent<Text>());
		Main.LoadLevelView = LoadLevel;
		End = BuildEndView(menu);
		Main.PuzzleGameEndUI = End;
		Pause = BuildPauseView(menu);
		Main.pauselView = Pause;

		Child(root, "TutorialMain").AddComponent<GameTutorialMain>();

		RegisterPrefabs();
	}

	UIPuzzleGameEnd BuildEndView(Transform parent)
	{
		UIPuzzleGameEnd end = Popup<UIPuzzleGameEnd>(Child(parent, "PuzzleGameEnd", false));
		Transform t = end.transform;
		Host.SetField(end, "Win", Child(t, "Win"));
		Host.SetField(end, "Quit", Child(t, "Quit"));
		GameObject next = Child(t, "Next");
		next.AddComponent<DOTweenAnimation>();
		Host.SetField(end, "Next", next.AddComponent<Button>());
		GameObject stars = Child(t, "StarAnimator");
		stars.AddComponent<UIStarSound>();
		Host.SetField(end, "StarAnimator", stars.AddComponent<Animator>());
		end.levelNum = Child(t, "LevelNum").AddComponent<Text>();
		GameObject score = Child(t, "FinalScore");
		Host.SetField(score.AddComponent<PoppingScore>(), "scoreText", score.AddComponent<Text>());
		end.finalScore = score.GetComponent<PoppingScore>();
		end.rankGrid = (RectTransform)Child(t, "RankGrid").transform;
		end.userRankPrefab = RankRowPrefab();
		end.facebookGroup = Child(t, "FacebookGroup");
		end.nonFacebookGroup = Child(t, "NonFacebookGroup");
		end.rankTitle = Child(t, "RankTitle");
		end.poppingDuration = new List<float> { 1f, 1.5f, 2f };
		end.earning = Child(t, "Earning").AddComponent<Text>();
		end.Stars = new List<Image>();
		for (int i = 0; i < 3; ++i)
		{
			Image star = Child(stars.transform, "Star" + i).AddComponent<Image>();
			Child(star.transform, "Shine");
			end.Stars.Add(star);
		}
		return end;
	}

	UIPuzzleGamePause BuildPauseView(Transform parent)
	{
		UIPuzzleGamePause pause = Popup<UIPuzzleGamePause>(Child(parent, "PauseView", false));
		pause.gameObject.AddComponent<Animator>();
		pause.Mask.AddComponent<Button>();
		pause.Musics = new List<Button> { Child(pause.transform, "MusicOn").AddComponent<Button>(), Child(pause.transform, "MusicOff").AddComponent<Button>() };
		pause.Sounds = new List<Button> { Child(pause.transform, "SoundOn").AddComponent<Button>(), Child(pause.transform, "SoundOff").AddComponent<Button>() };
		// The pause clips: shown ends with PostShow, hidden with HideMask.
		ClipEvents.On(pause.gameObject, "bShow", true, 0.3f, pause.PostShow);
		ClipEvents.On(pause.gameObject, "bShow", false, 0.3f, pause.HideMask);
		// The view object is active in the scene; its panel shows through the animator.
		pause.gameObject.SetActive(true);
		return pause;
	}

	// ---- prefabs ----

	void RegisterPrefabs()
	{
		foreach (string c in Colours)
		{
			AddNode<GamePuzzleNode>("PuzzleNodeNormal" + c);
			Host.SetField(AddNode<GamePuzzleNode>("PuzzleNodeItemAll" + c), "GeneratingEffName", "FX_ItemGenerating");
			Pooled("FX_AllTriggeredPop_" + c.ToLower());
			Pooled("FX_ProducePop_" + c.ToLower());
		}
		// Items made from a group play their prefab's own creation effect.
		Pooled("FX_ItemGenerating");
		foreach (string item in new[] { "Line1", "Area3", "HV", "AHV", "AA", "AllAll" })
			Host.SetField(AddNode<GamePuzzleNode>("PuzzleNodeItem" + item), "GeneratingEffName", "FX_ItemGenerating");
		AddNode<GamePuzzleNode>("PuzzleNode");
		RegisterSpecialPrefabs();

		Pooled("PuzzleBlock").AddComponent<GamePuzzleBlock>();
		GameObject pan = Pooled("PuzzlePanBlock");
		pan.AddComponent<Image>();
		pan.AddComponent<GamePuzzlePanBlock>();
		GameObject popup = Pooled("PopupScore");
		popup.AddComponent<Text>();
		popup.AddComponent<PuzzlePopupText>();
		GameObject pet = Pooled("Character_cat");
		CharacterAnimControll cat = pet.AddComponent<CharacterAnimControll>();
		cat.AllyId = 1;
		// The pet's controller: charged, aiming and cast states; the cast lands with its hit effect.
		Animator petAnim = pet.GetComponent<Animator>();
		petAnim.AddTransition("ReadyCast", "SkillChargedIdle");
		petAnim.AddTransition("CastSkill1", "ReadySkill2");
		petAnim.AddTransition("SkillCancel", "SkillChargedIdle");
		petAnim.AddTransition("DoCast", "Cast");
		petAnim.AddState("SkillChargedIdle", float.PositiveInfinity);
		petAnim.AddState("ReadySkill2", float.PositiveInfinity);
		petAnim.AddState("Cast", 1f);
		Host.SetField(cat, "AttackingEff", "FX_SkillHit");
		Pooled("FX_SkillHit");
		foreach (string fx in new[] { "FX_Hint", "FX_PromptExchange", "FX_Combodisappear", "FX_RemoveCloud", "FX_Cake2", "FX_CrosslineBreak",
			"FX_ExchangeCombo", "FX_LastBouns_Target", "FX_LastBouns_Number", "FX_PuzzlenodeplantH", "FX_PuzzlenodeplantV" })
			Pooled(fx);

		PoolBoss.AddPrefab(Popup<UIConfirmation>(Host.CreatePrefab("ConfirmationView")).gameObject);
		PoolBoss.AddPrefab(Popup<UIConfirmation>(Host.CreatePrefab("LeaveConfirmation")).gameObject);
		UICommonPopup common = Popup<UICommonPopup>(Host.CreatePrefab("CommonPopUpView"));
		Host.SetField(common, "messageText", Child(common.transform, "Message").AddComponent<Text>());
		Host.SetField(common, "rewardGroup", Child(common.transform, "RewardGroup"));
		Host.SetField(common, "rewardGrid", Child(common.transform, "RewardGrid").transform);
		PoolBoss.AddPrefab(common.gameObject);

		// Target pictures the counters load.
		foreach (GameMain.TargetType type in Enum.GetValues(typeof(GameMain.TargetType)))
		{
			string path = UIUtilityManager.GetPicPath(type, 0);
			GameObject pic = Host.CreatePrefab(path);
			pic.AddComponent<Image>().sprite = Resources.Load<Sprite>(path + "Sprite");
			Host.RegisterPrefab(path, pic);
		}
	}

	/// <summary>
	/// The special nodes' prefabs and the block overlays (dirt, teleport, belt arrows) levels 4-11 use.
	/// </summary>
	void RegisterSpecialPrefabs()
	{
		foreach (string c in Colours)
		{
			AddNode<GamePuzzleNode>("PuzzleNodeBalloon" + c);
			AddNode<GamePuzzleNode>("PuzzleNodeIce" + c);
			AddNode<GamePuzzleNode>("PuzzleNodeCake" + c);
			AddNode<GamePuzzleNodeToCombo>("PuzzleNodePopToCombo" + c);
			AddNode<GamePuzzleMagicBall>("PuzzleNodeMagicBall" + c);
		}
		AddNode<GamePuzzleNodeEgg>("PuzzleNodeEgg");
		// Skill tiles.
		AddNode<GamePuzzleSkillNodeFrozen>("PuzzleSkillNodeFrozen1");
		AddNode<GamePuzzleSkillNodeAsh>("PuzzleSkillNodeAsh1");
		AddNode<GamePuzzleSkillNodeFire>("PuzzleSkillNodeFire1");
		AddNode<GamePuzzleSkillNodeBlocker>("PuzzleSkillNodeBlocker1");
		AddNode<GamePuzzleSkillNodeWaterGun>("PuzzleSkillNodeWaterGun1");
		AddNode<GamePuzzleNodePig>("PuzzleNodePig");
		AddNode<GamePuzzleNodePig>("PuzzleNodePigLocked");
		AddNode<GamePuzzleMagicBall>("PuzzleNodeMagicBall");
		AddNode<GamePuzzleNode>("PuzzleNodeIce");
		var sprites = new Sprite[5];
		for (int i = 0; i < sprites.Length; ++i)
			sprites[i] = Resources.Load<Sprite>("Puzzle/Cake" + i);
		AddNode<GamePuzzleNodeCake>("PuzzleNodeCake").HPTextures = sprites;
		AddNode<GamePuzzleNodeChocolate>("PuzzleNodeChocolate");
		AddNode<GamePuzzleNodeUniversal>("PuzzleNodeUniversal");
		GamePuzzleNodeSpice spice = AddNode<GamePuzzleNodeSpice>("PuzzleNodeSpice");
		Child(spice.transform, "Spice").AddComponent<Animator>();

		// Combo nodes, calabashes, prop blockers, buckets, jam boxes and drag nodes (levels 16-25).
		var noValues = Enum.GetValues(typeof(PuzzleNodeInstance.NodeValue)).Length;
		foreach (string c in Colours)
		{
			AddNode<GamePuzzleComboNode>("PuzzleNodeCombo" + c);
			AddNode<GamePuzzleNodeCalabash>("PuzzleNodeCalabash" + c).HPTextures = new Sprite[0];
		}
		AddNode<GamePuzzleNodePropBlocker>("PuzzleNodePropBlocker").HPTextures = sprites;
		GamePuzzleNodeBucket bucket = AddNode<GamePuzzleNodeBucket>("PuzzleNodeBucket");
		bucket.HPTextures = new Sprite[4];
		Host.SetField(bucket, "BarBottom", Child(bucket.transform, "BarBottom").AddComponent<Image>());
		Host.SetField(bucket, "BarTop", Child(bucket.transform, "BarTop").AddComponent<Image>());
		Host.SetField(bucket, "Bottoms", new List<Sprite>(new Sprite[noValues]));
		Host.SetField(bucket, "Tops", new List<Sprite>(new Sprite[noValues]));
		GamePuzzleJamBox box = AddNode<GamePuzzleJamBox>("PuzzleNodeJamBox");
		box.boxImage = Child(box.transform, "Box").AddComponent<Image>();
		box.boxSprites = new List<Sprite>(new Sprite[17]);
		AddNode<GamePuzzleNodeDrag>("PuzzleNodeDrag");

		// Mole holes and the mole: the hole's and the mole's animators.
		GameObject hole = Host.CreatePrefab("Puzzle/PuzzleBlockMoleHole");
		GamePuzzleBlockMoleHole holeView = hole.AddComponent<GamePuzzleBlockMoleHole>();
		Host.SetField(holeView, "HoleAnimator", Child(hole.transform, "Hole").AddComponent<Animator>());
		Host.SetField(holeView, "LightAnimator", Child(hole.transform, "Light").AddComponent<Animator>());
		Host.RegisterPrefab("Puzzle/PuzzleBlockMoleHole", hole);
		// The body's animator sits two levels down, so its clips' messages reach the mole; the act
		// clip (its end sends MoleActEnd) and, for the mole, the out clip (MoleOut, then MoleEnd).
		AddMole(AddNode<GamePuzzleNodeMole>("CharacterMole"), "Out");
		AddMole(AddNode<GamePuzzleNodeElephant>("CharacterElephant"), null);

		// The monkey plant: a horizontal and a vertical body, each [the animator two levels down, plant,
		// hole, banana]; its clips go idle1-3 while hit, houziok at zero, then the last and end
		// states pop it.
		GamePuzzleNodePlant plant = AddNode<GamePuzzleNodePlant>("PuzzleNodePlant");
		plant.HPTextures = new Sprite[0];
		foreach (string body in new[] { "H", "V" })
		{
			Transform t = Child(plant.transform, body).transform;
			Animator anim = Child(Child(t, "Rig").transform, "Monkey").AddComponent<Animator>();
			Child(t, "Plant");
			Child(t, "Hole");
			Child(t, "Banana");
			anim.DefaultState = "idle1";
			anim.AddState("last", 0.5f);
			anim.AddBehaviour("last", ScriptableObject.CreateInstance<GameNodePlantLastBehaviour>());
			anim.AddState("end", 0.2f);
			anim.AddBehaviour("end", ScriptableObject.CreateInstance<GameNodePlantEndBehaviour>());
			Host.SetField(anim.gameObject.AddComponent<GameNodeAnimatorPopper>(), "Node", plant);
		}
		plant.gameObject.AddComponent<PlantClips>();

		GameObject dirt = Host.CreatePrefab("Puzzle/PuzzleObstacleDirty");
		dirt.AddComponent<GamePuzzleDirty>();
		Host.RegisterPrefab("Puzzle/PuzzleObstacleDirty", dirt);
		foreach (string overlay in new[] { "Puzzle/BeltDir", "Puzzle/PanConnector", "Puzzle/GeneratorMask" })
		{
			GameObject go = Host.CreatePrefab(overlay);
			// The belt arrow: child 0 lit, child 1 unlit.
			Child(go.transform, "On");
			Child(go.transform, "Off");
			Host.RegisterPrefab(overlay, go);
		}

		// Levels 30-35: the teleport overlay, its in and out effects hidden until Setup shows one.
		GameObject telepot = Host.CreatePrefab("Puzzle/PuzzleTelepotBlock");
		GamePuzzleTelepotBlock telepotView = telepot.AddComponent<GamePuzzleTelepotBlock>();
		Host.SetField(telepotView, "FXIn", Child(telepot.transform, "FXIn", false));
		Host.SetField(telepotView, "FXOut", Child(telepot.transform, "FXOut", false));
		Host.RegisterPrefab("Puzzle/PuzzleTelepotBlock", telepot);
	}

	static void AddMole(GamePuzzleNodeMole mole, string after)
	{
		Animator body = Child(Child(mole.transform, "Anim").transform, "Body").AddComponent<Animator>();
		body.AddState("Act", 1f);
		body.AddBehaviour("Act", ScriptableObject.CreateInstance<GameMoleActStart>());
		body.AddState("Out", 0.5f);
		body.AddBehaviour("Out", ScriptableObject.CreateInstance<GameMoleOutStart>());
		mole.gameObject.AddComponent<MoleClips>().After = after;
		Host.SetField(mole, "Faint", Child(mole.transform, "Faint", false));
	}

	/// <summary>
	/// A pooled node prefab of that name, with the view T and an Image.
	/// </summary>
	public T AddNode<T>(string name) where T : GamePuzzleNode
	{
		GameObject node = Pooled(name);
		node.AddComponent<Image>();
		return node.AddComponent<T>();
	}

	/// <summary>
	/// An empty pooled prefab of that name.
	/// </summary>
	public static GameObject Pooled(string name)
	{
		GameObject prefab = Host.CreatePrefab(name);
		PoolBoss.AddPrefab(prefab);
		return prefab;
	}

	/// <summary>
	/// A target counter: child 0 the picture pieces fly to, the count text node with the number as
	/// its first child, and the hit effect.
	/// </summary>
	static GameObject CounterPrefab()
	{
		GameObject counter = Host.CreatePrefab("PuzzleCounter");
		counter.AddComponent<Animator>();
		PuzzleCounter pc = counter.AddComponent<PuzzleCounter>();
		Child(counter.transform, "Picture").AddComponent<Image>();
		GameObject text = Child(counter.transform, "Counter");
		text.AddComponent<Image>();
		Child(text.transform, "Number").AddComponent<Text>();
		Host.SetField(pc, "CounterTextNode", text.transform);
		Host.SetField(pc, "HitTargetFX", Child(counter.transform, "HitFX").AddComponent<ParticleSystem>());
		return counter;
	}

	static GameObject RankRowPrefab()
	{
		GameObject row = Host.CreatePrefab("UserRank");
		UIRankUser user = row.AddComponent<UIRankUser>();
		user.scoreText = Child(row.transform, "Score").AddComponent<Text>();
		user.userImage = Child(row.transform, "User").AddComponent<Image>();
		user.mask = Child(row.transform, "Mask").AddComponent<Image>();
		user.nameText = Child(row.transform, "Name").AddComponent<Text>();
		user.rankText = Child(row.transform, "Rank").AddComponent<Text>();
		user.background = Child(row.transform, "Background").AddComponent<Image>();
		user.rankImage = Child(row.transform, "RankImage").AddComponent<Image>();
		user.rankSprite = new List<Sprite> { Resources.Load<Sprite>("UI/Rank1"), Resources.Load<Sprite>("UI/Rank2"), Resources.Load<Sprite>("UI/Rank3") };
		return row;
	}
}

/// <summary>
/// Animation events of an object's clips: when one of its Animator's bool parameters is set to a
/// value, the clip it starts plays for a while and then sends its event.
/// </summary>
public class ClipEvents : MonoBehaviour
{
	class Clip
	{
		public string Param;
		public bool Value;
		public float Length;
		public Action Event;
		public bool Last;
		public float Time = -1f;
	}

	readonly List<Clip> mClips = new List<Clip>();

	public static void On(GameObject go, string param, bool value, float length, Action e)
	{
		ClipEvents events = go.GetComponent<ClipEvents>() ?? go.AddComponent<ClipEvents>();
		events.mClips.Add(new Clip { Param = param, Value = value, Length = length, Event = e });
	}

	void Update()
	{
		Animator anim = GetComponent<Animator>();
		foreach (Clip clip in mClips)
		{
			bool v = anim.GetBool(clip.Param);
			if (v != clip.Last)
				clip.Time = v == clip.Value ? 0f : -1f;
			clip.Last = v;
			if (clip.Time < 0f)
				continue;
			clip.Time += UnityEngine.Time.deltaTime;
			if (clip.Time >= clip.Length)
			{
				clip.Time = -1f;
				clip.Event();
			}
		}
	}
}

/// <summary>
/// The mole controller's transitions: the act clip plays while the mole is locked for its act, and
/// the clip named After (the mole's way back into its hole) follows it.
/// </summary>
public class MoleClips : MonoBehaviour
{
	public string After;

	PuzzleNodeInstance mNode;
	int mStep;

	void Update()
	{
		PuzzleNodeInstance node = GetComponent<GamePuzzleNodeMole>().NodeInstance;
		Animator anim = GetComponentInChildren<Animator>(true);
		if (node != mNode)
		{
			mNode = node;
			mStep = 0;
		}
		if (node == null || anim.CurrentState != anim.DefaultState)
			return;
		if (mStep == 0 && node.IsLocked())
		{
			mStep = 1;
			anim.Play("Act");
		}
		else if (mStep == 1)
		{
			mStep = After != null ? 2 : 0;
			if (After != null)
				anim.Play(After);
		}
	}
}

/// <summary>
/// The plant controller's transitions: at zero hit points the last clip plays, then the end clip.
/// </summary>
public class PlantClips : MonoBehaviour
{
	PuzzleNodeInstance mNode;
	Animator mAnim;
	int mStep;

	void Update()
	{
		PuzzleNodeInstance node = GetComponent<GamePuzzleNodePlant>().NodeInstance;
		if (node != mNode)
		{
			mNode = node;
			mStep = 0;
		}
		if (node == null || node.HitPoint > 0)
			return;
		if (mStep == 0)
		{
			mStep = 1;
			// The body in use (horizontal or vertical).
			mAnim = System.Array.Find(GetComponentsInChildren<Animator>(true), a => a.transform.parent.parent.gameObject.activeSelf);
			mAnim.Play("last");
		}
		else if (mStep == 1 && mAnim.CurrentState == mAnim.DefaultState)
		{
			mStep = 2;
			mAnim.Play("end");
		}
	}
}
