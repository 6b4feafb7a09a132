/*
 * Runs one puzzle level scene. Reset and StartGame build the level, pet, board and target
 * counters. Player taps become pop groups and move steps. Update then advances a GameState machine
 * once per frame: Starting goes to Running; Ending goes to the plus-step offer, to GameOver on a
 * loss, or to LastBonusStart then InLastBouns then GameOver on a win; Reseting and Leave hand off
 * to LeaveScene, which loads the next scene. Level holds targets, move limits and score, and the
 * scene instance from GetScene holds blocks and nodes. Popups, sounds and tutorials are reached
 * through the event manager, singletons and lazily created views.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;
using System.Collections.Generic;
using CitrusFramework;
using UnityEngine.UI;


/// <summary>
/// Scene controller reached through the static Instance property. The Inspector fields below are
/// scene references and tuning values read by the methods further down.
/// </summary>
public class GameMain : UnitySceneWithCommonPopups
{
	/// <summary>
	/// Update has a branch for Starting, Running, Ending, LastBonusStart, InLastBouns, GameOver,
	/// Reseting and Leave. None means no per-frame work; a timer or UI callback is expected to set
	/// the next state. Picking and Locking are set by StartPicking and LockGame. Neither has an
	/// Update branch, so in those states the game only reacts to pointer input and outside calls.
	/// </summary>
	public enum GameState
	{
		None = -1,

		Enter,
		Starting,
		Running,
		Reseting,
		Picking,
		Locking,
		Ending,
		LastBonusStart,
		InLastBouns,
		GameOver,
		Leave
	};

	public enum PuzzleNodeType
	{
		None = -1,

		Blue,
		Green,
		Purple,
		Red,
		Yellow,
		Spice,
		Ice,
		Egg,
		ItemH,
		Dirty,
		Cake,
	};

	/// <summary>
	/// Implemented by pickers passed to StartPicking. While State is Picking, OnPlayerPointerDown
	/// forwards taps to OnPickNode, and a true result marks the scene click as an item click.
	/// DarkOnPanOrNode picks which darkening image TweenDarkBG fades: true selects BGDarkerPan,
	/// false selects BGDarker.
	/// </summary>
	public interface ScreenPicker
	{
		bool OnPickNode( PuzzleNodeInstance node );
		bool DarkOnPanOrNode();
	}

	/// <summary>
	/// Level targets and counters are keyed by these values, and GetTargetType maps board node
	/// types onto them. Count stays last because it is the number of real entries.
	/// </summary>
	public enum TargetType
	{
		None = -1,

		Blue,
		Green,
		Purple,
		Red,
		Yellow,
		Orange,
		AutoBlue,
		AutoRed,
		AutoGreen,
		AutoYellow,
		AutoOrange,
		AutoPurple,
		Spice,
		Ice,
		Egg,
		Dummy,
		Dirty,
		Cake,
		Chocolate,
		Score,
		ColoredCake,
		Pig,
		Calabash,
		Mole,
		Plant,
		EggHouse,
		ColorBalloon,
		PropBlocker,
		WrappedCombo,
		AutoUniversal,
		Elephant,
		MagicBall,
		Jam,

		Count
	};

	/// <summary>
	/// Only Move is read in this class, through AddMoveStep and GetLimitCounter.
	/// </summary>
	public enum LimitType
	{
		None = -1,
		Move,
		Timer,
		Count
	};

	public enum SubLevelBonusType
	{
		None = -1,
		Move,
		Timer,
		Score
	};

	public AudioClip SFXNormalEliminate;                    //注 - 每次点击消除棋子时出现的音效
	public AudioClip SFXErrorEliminate;                     //注 - 无法消除棋子时的音效
	public AudioClip SFXMerge;                              //注 - 合成道具时的音效
	public AudioClip SFXWin;                                //注 - 过关时的音效
	public AudioClip SFXRainbowGife;                        //注 - 彩虹礼物爆炸时的音效
	public AudioClip SFXLose;                               //注 - 没过关时的音效
	/// <summary>
	/// PlayComboSFX indexes this array by combo level, clamping to the last clip, so the array must
	/// not be empty.
	/// </summary>
	public AudioClip[] SFXCombo;                            //连击3个以上的15种音效 
	public AudioClip LastBonusSFX;                          //注 - 庆祝步数变道具的音效
	public AudioClip BeltSFX;                               //注 - 棋盘滑动的音效
	public AudioClip ComposintSFX;                          //注 - 通关后步数转换成道具的音效
	public AudioClip SFXComboJumping;
    public AudioClip SFXCharaSkillClicked;
    public AudioClip SFXCharaSkillCancel;
    public AudioClip SFXCharaWinFly;
    public AudioClip SFXLanding;
    public AudioClip SFXHitCounterTarget;
    public AudioClip SFXNodeDropDone;
    public AudioClip SFXItemMerge;
    /// <summary>
    /// Minimum seconds between landing sounds. PlayLandSFX compares it with mLandingSFXCD, which
    /// Update grows every frame.
    /// </summary>
    public float LandingThreashold = 0.1f;
    public float GizmoScaler = 5f;
    public float PuzzleTimeScaler = 1f;

    public GameObject PuzzleBlockPrefeb;                     //注 - 棋盘格子的prefeb
	public GameObject PuzzleCounterPrefeb;                   //注 - 任务区域的进度条prefeb的下半部分(显示计数)
    public GameObject PuzzleCounterTopPrefeb;                //注 - 任务区域的进度条prefeb的上半部分(记录目标)
	
    public Transform PuzzleSceneRoot;                        //注 - 一个Panel对象，棋子掉落下滑处
    public Transform TopGenerationRoot;                      //注 - 当前关卡需掉落的棋子数
    public Transform PuzzleCounterRoot;                      //注 - 一个Panel对象，显示任务目标的进度条
	public Transform PuzzleItems;
    public Transform PanBelowLayer;                         //注 - 所有格子的父对象
    public Transform PanLayer;                              //注 - 所有棋子的父对象, 棋子达到一定数量会撑开PanLayer,以至于出现PanLayer太长的情况，-放一个unmask的图片到该面板的父对象里让超出地板边界的panlayer不可见-----也就产生了掉落的效果
    public Transform PanUpperLayer;                         //注 - 与PetInstance同父对象

    public UIAllyCD AllyCD;                                 //注 - UI - 必杀技图标页面
    
    public Transform NodeMoveRoot;                          //注 - PanLayer的父对象；为了掉落棋子时出现位置跳到Panel之上的效果，模型掉落的动画效果

    public Transform NodeLayer;                             //注 - NodeMoveRoot的父对象①; 用于让Panlayer出现与Panel不失真的同一面板里
    public Transform NodeUpperLayer;                        //注 - 核心网格层，存放所有关者文件里的棋子

    public Transform OverLay;                               //注 - Panlayer的父对象②；用来产生消除棋子后的白色粒子材质
    public Transform OverlayUpperLayer;                     //注 - OverLay的父对象；用来遮住白色粒子材质，只显示周围的暗场
	public Transform TopLayer;								//注 - 显示过关后的composite canvas
    public Transform MenuPopUpLayer;                        //注 - 弹出页面如暂停、失败，胜利页面
	public Transform UltraTopLayer;
    
    /// <summary>
    /// UI
    /// </summary>
    public UIPuzzleGameEnd PuzzleGameEndUI;                 //注 - 过关页面
    public UIFailView PuzzleGameFail;                       //注 - 失败页面
    public UILoadLevelView LoadLevelView;                   //注 - 加载所有资源的页面
    public UIPuzzleGamePause pauselView;                    //注 - 暂停页面
    public UIPlusStepView PlusStepView;                     //注 - 重新开始加移动数页面
    public UIPuzzleHub puzzleHub;                           //注 - 挑战好友分数页面
    public UIBattleItemView battleItemView;                 //注 - 使用道具的列表页面
    public UIShareView shareView;                           //注 - 跟人突破自己分数后分享的页面
    public UIShareView passFriendShareView;                 //注 - 分享挑战过的好友的页面
    public UILottory LottoryView;                           //注 - 抽奖页面
    public UISkinChooseView SkinChooseView;                 //注 - 孩子的皮肤选择页面
    public PuzzleStars puzzleStars;                         //注 - 游戏页面右上角的星星
    public UIPlayerAdmire PlayerAdmire;                     //注 - 奖励动画页面
    public UIGameTargeting GameTargeting;                   //注 - 任务内容显示页面

    /// <summary>
    /// SetRow reparents a node under the child of this mask whose index equals the node's block
    /// row, so the mask needs one child per board row.
    /// </summary>
    public Image NodeMask;                                  //注 - 棋盘能掉落到该面板之下的mask面板
	/// <summary>
	/// xml replacement
	/// </summary>
	public TextAsset MapBytes;
    /// <summary>
    /// Character
    /// </summary>
    public Transform CharacterRoot;
    /// <summary>
    /// Pool name of the pet used when GameLevelManager has no PetPrefeb set; StartGame picks
    /// between the two.
    /// </summary>
    public string petPrefabName;
    [HideInInspector]
    public CharacterAnimControll PetInstance;
    /// <summary>
    /// Physics
    /// </summary>
    public AnimationCurve FlyCurve;
    public AnimationCurve NodeSqueezing;
    public float NodeSqueezingTimeScaler = 1f;
    public Transform LastBounsEffStartPoint;
    public float FlyingDown = -10f;
    /// <summary>
    /// FlyToTarget uses these two values: flight time equals FlyingTime + delay × FlyingStepTime.
    /// </summary>
    public float FlyingTime = 0.6f;
    public float FlyingStepTime = 0.05f;
    public float FlyingTimeMultiplier = 1f;

    /// <summary>
    /// Seconds between converting leftover moves into items while State is LastBonusStart.
    /// </summary>
    public float LastBonusSpeed = 0.05f;
    /// <summary>
    /// Seconds between launch passes while State is InLastBouns; each pass schedules auto-pops on
    /// the item nodes still waiting.
    /// </summary>
    public float LastBounsLaunchingSpeed = 0.1f;
    /// <summary>
    /// GetCurrentLevel returns this when it is 1 or more, ignoring the saved level. A value of 0 or
    /// less lets the saved level through.
    /// </summary>
    public int ForceLevel = 1;

    public AnimationCurve MergingItem;

    // Dither
    public int nodePanOffset = 25;

    // Drop
    public int DitherPanRadius = 50;
    public float NodeDropAcc = 500f;
    public float NodeDropMaxVel = 1000f;
    public float NodeStartVel = 500f;

    // Edge Picture
    public List<Sprite> BlockEdgeArray = new List<Sprite>();
    /// <summary>
    /// Filled in Awake from BlockEdgeArray under edge-combination keys such as "LD" or "LRDU".
    /// </summary>
    [HideInInspector]
    public Dictionary<string, Sprite> BlockEdgeDic = new Dictionary<string, Sprite>();

	// States
	[HideInInspector]
	public GameState State = GameState.None;

	// Start & Landing
	public int PandaTolerance = 5;
    /// <summary>
    /// BGDarker and BGDarkerPan are the two darkening images. TweenDarkBG picks one, and Reset
    /// hides both.
    /// </summary>
    [SerializeField]
    private Image BGDarker;
    [SerializeField]
    private Image BGDarkerPan;
    [SerializeField]
    private RawImage BG;

    // Level Items
    private bool bFreeSkin;
    /// <summary>
    /// These three flags record which aids were used this level. DetermineTipIndex prefers tips for
    /// unused aids, and ResetTipBools clears the flags at each StartGame.
    /// </summary>
    private bool bHaveUsedSkin;
    private bool bHaveUsedPlusFive;
    private bool bHaveUsedBattleItem;

    /// <summary>
    /// Cached popup instances behind the lazy properties below. Pooled views are respawned when the
    /// cache is null or the pool reports the object inactive. The others are reloaded only when the
    /// cached object is null.
    /// </summary>
    private GameObject _leaveConfirmationView;
    private GameObject _chestView;
    private GameObject _confirmationView;
    private GameObject _diamondView;
    private GameObject _goldView;
    private GameObject _freeSkinView;
    private GameObject _friendHelpView;
    private GameObject _restoreLifeView;
    private GameObject _commonPopupView;
    private GameObject _blockInputView;
    private GameObject _achievementView;
    private GameObject _lottoryPreviewView;
    private GameObject _elementDetailView;
    private GameObject _skinCollectionView;

    /// <summary>
    /// Rewards granted on a win by GainLevelReward; Reset sets it back to null.
    /// </summary>
    private List<KeyValuePair<GameDataItem, int>> mLevelRewardItems;
	// test feature
	private PuzzlePopGroup mClickingGroup;
	/// <summary>
	/// mCurrentComboLevel is the next SFXCombo index to play. mComboLevelCD holds the Time.time of
	/// the last combo sound and throttles PlayComboSFX.
	/// </summary>
	private int mCurrentComboLevel;
	private float mComboLevelCD = 0;
    [SerializeField]
    private float ComboLevelThreashold = 0.1f;

    /// <summary>
    /// Null until StartGame creates it. Reset clears it before StartGame rebuilds it, and most
    /// gameplay methods read it without a null check.
    /// </summary>
    public PuzzleGameLevel Level;

	// Mole Setting
	[Header("Mole Setting")]
	public int MoleLife = 2;
	public int AliveTurn = 3;
	/// <summary>
	/// Seconds ShowShuffle waits between the first shuffle sound and the second sound with the pan
	/// shake.
	/// </summary>
	public float ShuffleDitherDelay = 1f;

	// Last Bonus
	[SerializeField]
	private float LastBonusHidePanDelay = 1;
	[SerializeField]
	private float LastBonusToGameOverDelay = 3;
	[SerializeField]
	private float CharaTableHideDelay = 2;

    /// <summary>
    /// Effect parent layers created on demand by GetPopEffLayer, one per key.
    /// </summary>
    Dictionary<string, Transform> mEffRoots = new Dictionary<string, Transform>();
	/// <summary>
	/// Picker stored by StartPicking and cleared by EndPicking; NotifyScreenPicker reads it.
	/// </summary>
	protected ScreenPicker mScreenPicker;
	/// <summary>
	/// Number of FlyToTarget jumps still in the air. The Ending state waits for it to reach zero,
	/// and Reset sets it back to zero.
	/// </summary>
	private int mFlyingTargetingNode;

	private static GameMain mSelf;
	/// <summary>
	/// Finds the scene's GameMain on first use and caches it. Unity's null comparison also treats a
	/// destroyed object as null, so a destroyed cache triggers a new search.
	/// </summary>
	public static GameMain Instance
	{
		get
		{
			if( mSelf == null )
			{
				mSelf = GameObject.FindObjectOfType<GameMain>();
			}
            return mSelf;
		}
	}

	/// <summary>
	/// Builds a pool name from the node's type, then its colour value, item kind or combo flag. For
	/// example, Normal with Combo set and value Red gives "PuzzleNodeComboRed". In play mode the
	/// name is spawned from PoolManager. Outside play mode the prefab asset is loaded from
	/// Resources under "Puzzle/" and returned as an asset, not as a new instance.
	/// </summary>
	public GameObject LoadNode( PuzzleNodeInstance.NodeInitProp prop )
	{
		if( !CanLoadObject() )
			return null;

		string NodeName = string.Empty;
		switch( prop.Type )
		{
		case PuzzleNodeInstance.NodeType.DropCollect:		NodeName += "PuzzleNodeSpice";					break;
		case PuzzleNodeInstance.NodeType.PopToCombo:
			switch( prop.Value )
			{
			case PuzzleNodeInstance.NodeValue.Red:NodeName += "PuzzleNodePopToComboRed";break;
			case PuzzleNodeInstance.NodeValue.Blue:NodeName += "PuzzleNodePopToComboBlue";break;
			case PuzzleNodeInstance.NodeValue.Yellow:NodeName += "PuzzleNodePopToComboYellow";break;
			case PuzzleNodeInstance.NodeValue.Green:NodeName += "PuzzleNodePopToComboGreen";break;
			case PuzzleNodeInstance.NodeValue.Purple:NodeName += "PuzzleNodePopToComboPurple";break;
			case PuzzleNodeInstance.NodeValue.Orange:NodeName += "PuzzleNodePopToComboOrange";break;
			}
			break;
		case PuzzleNodeInstance.NodeType.PopByNeighbour:
			switch( prop.Value )
			{
			case PuzzleNodeInstance.NodeValue.Red:NodeName += "PuzzleNodeBalloonRed";break;
			case PuzzleNodeInstance.NodeValue.Blue:NodeName += "PuzzleNodeBalloonBlue";break;
			case PuzzleNodeInstance.NodeValue.Yellow:NodeName += "PuzzleNodeBalloonYellow";break;
			case PuzzleNodeInstance.NodeValue.Green:NodeName += "PuzzleNodeBalloonGreen";break;
			case PuzzleNodeInstance.NodeValue.Purple:NodeName += "PuzzleNodeBalloonPurple";break;
			case PuzzleNodeInstance.NodeValue.Orange:NodeName += "PuzzleNodeBalloonOrange";break;
			// A balloon with no colour value is an egg; GetTargetType applies the same rule,
			// mapping value None to the Egg target.
			default:NodeName += "PuzzleNodeEgg";break;
			}
			break;
		case PuzzleNodeInstance.NodeType.MagicBall:
			switch( prop.Value )
			{
			case PuzzleNodeInstance.NodeValue.Red:NodeName += "PuzzleNodeMagicBallRed";break;
			case PuzzleNodeInstance.NodeValue.Blue:NodeName += "PuzzleNodeMagicBallBlue";break;
			case PuzzleNodeInstance.NodeValue.Yellow:NodeName += "PuzzleNodeMagicBallYellow";break;
			case PuzzleNodeInstance.NodeValue.Green:NodeName += "PuzzleNodeMagicBallGreen";break;
			case PuzzleNodeInstance.NodeValue.Purple:NodeName += "PuzzleNodeMagicBallPurple";break;
			case PuzzleNodeInstance.NodeValue.Orange:NodeName += "PuzzleNodeMagicBallOrange";break;
			default:NodeName += "PuzzleNodeMagicBall";break;
			}
			break;
		case PuzzleNodeInstance.NodeType.PropBlocker:		NodeName += "PuzzleNodePropBlocker";			break;
		case PuzzleNodeInstance.NodeType.Item:
			switch( prop.Item )
			{
			// Horizontal and vertical line items share one prefab name.
			case PuzzleNodeInstance.ItemType.H1:
			case PuzzleNodeInstance.ItemType.V1:
				NodeName += "PuzzleNodeItemLine1";
				break;
			case PuzzleNodeInstance.ItemType.Area3:
				NodeName += "PuzzleNodeItemArea3";
				break;
			case PuzzleNodeInstance.ItemType.Merged_HV1:
				NodeName += "PuzzleNodeItemHV";
				break;
			case PuzzleNodeInstance.ItemType.Merged_HV3:
				NodeName += "PuzzleNodeItemAHV";
				break;
			case PuzzleNodeInstance.ItemType.Merged_Area5:
				NodeName += "PuzzleNodeItemAA";
				break;
			case PuzzleNodeInstance.ItemType.Merged_All_All:
				NodeName += "PuzzleNodeItemAllAll";
				break;
			// An All item uses its colour variant. A value outside the six colours leaves the name
			// empty, so the generic fallback below is used.
			case PuzzleNodeInstance.ItemType.All:
				switch( prop.Value )
				{
				case PuzzleNodeInstance.NodeValue.Blue:NodeName += "PuzzleNodeItemAllBlue";break;
				case PuzzleNodeInstance.NodeValue.Red:NodeName += "PuzzleNodeItemAllRed";break;
				case PuzzleNodeInstance.NodeValue.Yellow:NodeName += "PuzzleNodeItemAllYellow";break;
				case PuzzleNodeInstance.NodeValue.Green:NodeName += "PuzzleNodeItemAllGreen";break;
				case PuzzleNodeInstance.NodeValue.Purple:NodeName += "PuzzleNodeItemAllPurple";break;
				case PuzzleNodeInstance.NodeValue.Orange:NodeName += "PuzzleNodeItemAllOrange";break;
				default:break;
				}
				break;
			default: break;
			}
			break;
		case PuzzleNodeInstance.NodeType.LockedNone:NodeName += "PuzzleNodeCake";break;
		case PuzzleNodeInstance.NodeType.Normal:
			{
				// The combo flag selects the name prefix, and the colour completes it.
				string strPat = prop.Combo ? "PuzzleNodeCombo" : "PuzzleNodeNormal";
				switch( prop.Value )
				{
				case PuzzleNodeInstance.NodeValue.Blue:NodeName = strPat + "Blue";break;
				case PuzzleNodeInstance.NodeValue.Red:NodeName = strPat + "Red";break;
				case PuzzleNodeInstance.NodeValue.Yellow:NodeName = strPat + "Yellow";break;
				case PuzzleNodeInstance.NodeValue.Green:NodeName = strPat + "Green";break;
				case PuzzleNodeInstance.NodeValue.Purple:NodeName = strPat + "Purple";break;
				case PuzzleNodeInstance.NodeValue.Orange:NodeName = strPat + "Orange";break;
				default: break;
				}
			}
			break;
		case PuzzleNodeInstance.NodeType.LockedNormal:
			{
				switch( prop.Value )
				{
				case PuzzleNodeInstance.NodeValue.Blue:NodeName = NodeName + "PuzzleNodeIceBlue";break;
				case PuzzleNodeInstance.NodeValue.Red:NodeName = NodeName + "PuzzleNodeIceRed";break;
				case PuzzleNodeInstance.NodeValue.Yellow:NodeName = NodeName + "PuzzleNodeIceYellow";break;
				case PuzzleNodeInstance.NodeValue.Green:NodeName = NodeName + "PuzzleNodeIceGreen";break;
				case PuzzleNodeInstance.NodeValue.Purple:NodeName = NodeName + "PuzzleNodeIcePurple";break;
				case PuzzleNodeInstance.NodeValue.Orange:NodeName = NodeName + "PuzzleNodeIceOrange";break;
				// An ice lock with no colour value uses the plain ice prefab.
				case PuzzleNodeInstance.NodeValue.None:NodeName = NodeName + "PuzzleNodeIce";break;
				default:break;
				}
			}
			break;
		case PuzzleNodeInstance.NodeType.LockedColored:
			{
				switch( prop.Value )
				{
				case PuzzleNodeInstance.NodeValue.Blue:NodeName = NodeName + "PuzzleNodeCakeBlue";break;
				case PuzzleNodeInstance.NodeValue.Red:NodeName = NodeName + "PuzzleNodeCakeRed";break;
				case PuzzleNodeInstance.NodeValue.Yellow:NodeName = NodeName + "PuzzleNodeCakeYellow";break;
				case PuzzleNodeInstance.NodeValue.Green:NodeName = NodeName + "PuzzleNodeCakeGreen";break;
				case PuzzleNodeInstance.NodeValue.Purple:NodeName = NodeName + "PuzzleNodeCakePurple";break;
				case PuzzleNodeInstance.NodeValue.Orange:NodeName = NodeName + "PuzzleNodeCakeOrange";break;
				default:break;
				}
			}
			break;
		case PuzzleNodeInstance.NodeType.Mole:				NodeName += "CharacterMole";					break;
		case PuzzleNodeInstance.NodeType.Elephant:			NodeName += "CharacterElephant";				break;
		case PuzzleNodeInstance.NodeType.LockedExpanding:	NodeName += "PuzzleNodeChocolate";				break;
		case PuzzleNodeInstance.NodeType.PoppenByItem:		NodeName += "PuzzleNodePig";					break;
		case PuzzleNodeInstance.NodeType.Calabash:
			switch( prop.Value )
			{
			case PuzzleNodeInstance.NodeValue.Blue:NodeName += "PuzzleNodeCalabashBlue";break;
			case PuzzleNodeInstance.NodeValue.Red:NodeName += "PuzzleNodeCalabashRed";break;
			case PuzzleNodeInstance.NodeValue.Yellow:NodeName += "PuzzleNodeCalabashYellow";break;
			case PuzzleNodeInstance.NodeValue.Green:NodeName += "PuzzleNodeCalabashGreen";break;
			case PuzzleNodeInstance.NodeValue.Purple:NodeName += "PuzzleNodeCalabashPurple";break;
			case PuzzleNodeInstance.NodeValue.Orange:NodeName += "PuzzleNodeCalabashOrange";break;
			default:break;
			}
			break;
		case PuzzleNodeInstance.NodeType.Frozen:			NodeName += "PuzzleSkillNodeFrozen1";			break;
		case PuzzleNodeInstance.NodeType.Ash:				NodeName += "PuzzleSkillNodeAsh1";				break;
		case PuzzleNodeInstance.NodeType.Fire:				NodeName += "PuzzleSkillNodeFire1";				break;
		case PuzzleNodeInstance.NodeType.Blocker:			NodeName += "PuzzleSkillNodeBlocker1";			break;
		case PuzzleNodeInstance.NodeType.WaterGun:			NodeName += "PuzzleSkillNodeWaterGun1";			break;
		case PuzzleNodeInstance.NodeType.PoppenByItemLocked:NodeName += "PuzzleNodePigLocked";				break;
		case PuzzleNodeInstance.NodeType.Universal:			NodeName += "PuzzleNodeUniversal";				break;
		case PuzzleNodeInstance.NodeType.Drag:				NodeName += "PuzzleNodeDrag";					break;
		case PuzzleNodeInstance.NodeType.Bucket:			NodeName += "PuzzleNodeBucket";					break;
		case PuzzleNodeInstance.NodeType.JamBox:			NodeName += "PuzzleNodeJamBox";					break;
		case PuzzleNodeInstance.NodeType.IceHole:			NodeName += "PuzzleNodeIceHole";				break;
		case PuzzleNodeInstance.NodeType.Laser:				NodeName += "PuzzleNodeLaser";					break;
		case PuzzleNodeInstance.NodeType.Plant:				NodeName += "PuzzleNodePlant";					break;
		case PuzzleNodeInstance.NodeType.NodeGenerator:		NodeName += "PuzzleNodeGenerator";				break;
		default:											break;
		}

		// Any type or value not matched above leaves the name empty, and the generic node prefab
		// is used instead.
		if (NodeName == string.Empty)
		{
			NodeName += "PuzzleNode";
		}

		if( Application.isPlaying )
		{
			return PoolManager.Spawn( NodeName, Vector3.zero, Quaternion.identity ).gameObject;
		}
		else
		{
			NodeName = "Puzzle/" + NodeName;
			return Resources.Load<GameObject>( NodeName );
		}
	}

	/// <summary>
	/// Spawns a pooled object by name and returns null when the pool yields no transform. StartGame
	/// and ShowAddScore call GetComponent on the result directly, so their pool names must exist.
	/// </summary>
	public GameObject LoadObject( string name )
	{
		if( !CanLoadObject() )
		{
			GameDebug.LogError( "Cannot load from pool in state " + State );
			return null;
		}

		Transform trans = PoolManager.Spawn( name, Vector3.zero, Quaternion.identity );
		if( trans != null )
			return trans.gameObject;
		else
			return null;
	}
	
	/// <summary>
	/// Returns the object to its pool. References held elsewhere, such as PetInstance, still point
	/// at it.
	/// </summary>
	public static void UnloadObject( GameObject node )
	{
		PoolManager.Despawn( node.transform );
	}

    /// <summary>
    /// Respawned once the pooled instance is no longer active, so each show after a close gets a
    /// fresh pooled copy. The view is parented under the highlight layer, keeping its local
    /// transform.
    /// </summary>
    GameObject LeaveConfirmationView { get { if (_leaveConfirmationView == null || !PoolBoss.IsActive(_leaveConfirmationView)) { var go = PoolManager.Spawn("LeaveConfirmation", Vector3.zero, Quaternion.identity).gameObject; _leaveConfirmationView = go; TransformUtility.SetParent(go.transform, GetHighlightLayer(), false); } return _leaveConfirmationView; } }
    /// <summary>
    /// Loaded once from assets, scaled to 0.6 and kept. ShowChestView and CollectSkin toggle its
    /// active flag instead of reloading it.
    /// </summary>
    GameObject ChestView            { get { if (_chestView == null) { var go = GameAssetManager.LoadGameObject("UI/Menu/Chest_Getpet", false); _chestView = go; TransformUtility.SetParent(go.transform, GetHighlightLayer(), false); _chestView.transform.localScale = Vector3.one * 0.6f; } return _chestView; } }
    GameObject ConfirmationView     { get { if (_confirmationView == null || !PoolBoss.IsActive(_confirmationView)) { var go = PoolManager.Spawn("ConfirmationView", Vector3.zero, Quaternion.identity).gameObject; _confirmationView = go; TransformUtility.SetParent(go.transform, GetHighlightLayer(), false); } return _confirmationView; } }
    GameObject DiamondView          { get { if (_diamondView == null || !PoolBoss.IsActive(_diamondView)) { var go = PoolManager.Spawn("DiamondView", Vector3.zero, Quaternion.identity).gameObject; _diamondView = go; TransformUtility.SetParent(go.transform, GetHighlightLayer(), false); } return _diamondView; } }
    GameObject GoldView             { get { if (_goldView == null || !PoolBoss.IsActive(_goldView)) { var go = PoolManager.Spawn("GoldView", Vector3.zero, Quaternion.identity).gameObject; _goldView = go; TransformUtility.SetParent(go.transform, GetHighlightLayer(), false); } return _goldView; } }
    GameObject FreeSkinView         { get { if (_freeSkinView == null || !PoolBoss.IsActive(_freeSkinView)) { var go = PoolManager.Spawn("FreeSkinView", Vector3.zero, Quaternion.identity).gameObject; _freeSkinView = go; TransformUtility.SetParent(go.transform, GetHighlightLayer(), false); } return _freeSkinView; } }
    GameObject FriendHelpView       { get { if (_friendHelpView == null || !PoolBoss.IsActive(_friendHelpView)) { var go = PoolManager.Spawn("FriendHelpView", Vector3.zero, Quaternion.identity).gameObject; _friendHelpView = go; TransformUtility.SetParent(go.transform, GetHighlightLayer(), false); } return _friendHelpView; } }
    GameObject RestoreLifeView      { get { if (_restoreLifeView == null || !PoolBoss.IsActive(_restoreLifeView)) { var go = PoolManager.Spawn("RestoreLifeView", Vector3.zero, Quaternion.identity).gameObject; _restoreLifeView = go; TransformUtility.SetParent(go.transform, GetHighlightLayer(), false); } return _restoreLifeView; } }
    GameObject CommonPopupView      { get { if (_commonPopupView == null || !PoolBoss.IsActive(_commonPopupView)) { var go = PoolManager.Spawn("CommonPopUpView", Vector3.zero, Quaternion.identity).gameObject; _commonPopupView = go; TransformUtility.SetParent(go.transform, GetHighlightLayer(), false); } return _commonPopupView; } }
    GameObject BlockInputView       { get { if (_blockInputView == null) { var go = GameAssetManager.LoadGameObject("UI/Menu/BlockInputShield", false); _blockInputView = go; TransformUtility.SetParent(go.transform, GetHighlightLayer(), false); } return _blockInputView; } }
    GameObject AchievementView      { get { if (_achievementView == null) { var go = GameAssetManager.LoadGameObject("UI/Menu/AchievementView", false); _achievementView = go; TransformUtility.SetParent(go.transform, GetHighlightLayer(), false); } return _achievementView; } }
    GameObject LottoryPreviewView   { get { if (_lottoryPreviewView == null) { var go = GameAssetManager.LoadGameObject("UI/Menu/LottoryPreviewView", false); _lottoryPreviewView = go; TransformUtility.SetParent(go.transform, GetHighlightLayer(), false); } return _lottoryPreviewView; } }
    GameObject ElementDetailView    { get { if (_elementDetailView == null) { var go = GameAssetManager.LoadGameObject("UI/Menu/ElementDetailView", false); _elementDetailView = go; TransformUtility.SetParent(go.transform, GetHighlightLayer(), false); } return _elementDetailView; } }
    GameObject SkinCollectionView   { get { if (_skinCollectionView == null) { var go = GameAssetManager.LoadGameObject("UI/Menu/SkinCollectionView", false); _skinCollectionView = go; TransformUtility.SetParent(go.transform, GetHighlightLayer(), false); } return _skinCollectionView; } }

    /// <summary>
    /// The first property read may spawn the view. The second read returns the now-active cached
    /// instance, so setup and show act on the same object.
    /// </summary>
    public void ShowConfirmationView(string info, Callback yesCallback)
    {
        ConfirmationView.GetComponent<UIConfirmation>().SetupInformation(info, yesCallback);
        ConfirmationView.GetComponent<UIConfirmation>().CommonPopupShow(false);
    }

    /// <summary>
    /// Confirming the leave popup runs EarlyQuit, which ends the level as a loss.
    /// </summary>
    public void ShowLeaveConfirmationView()
    {
        LeaveConfirmationView.GetComponent<UIConfirmation>().SetupInformation(string.Empty, EarlyQuit);
        LeaveConfirmationView.GetComponent<UIConfirmation>().CommonPopupShow(false);
    }

	public void ShowDiamondView()
	{
		UIDiamondView uiDiamondView = DiamondView.GetComponent<UIDiamondView>();
		uiDiamondView.CommonPopupShow(false);
	}

	/// <summary>
	/// The gold popup carries the same UIDiamondView component as the diamond popup.
	/// </summary>
	public void ShowGoldView()
	{
		UIDiamondView uiDiamondView = GoldView.GetComponent<UIDiamondView>();
		uiDiamondView.CommonPopupShow(false);
	}

	public void ShowFreeSkinView()
	{
		UIFreeSkinView uiFreeSkinView = FreeSkinView.GetComponent<UIFreeSkinView>();
		uiFreeSkinView.CommonPopupShow(false);
	}

    public void ShowSkinChooseView( int psudoSelection )
    {
        SkinChooseView.ShowWithSelection( psudoSelection, false );
    }

	public void ShowFriendHelpView( UIFriendHelpView.FriendHelpMode mode, int worldIndex = 0 )
	{
		UIFriendHelpView uiFriendHelpView = FriendHelpView.GetComponent<UIFriendHelpView>();
		uiFriendHelpView.UpdateWithMode( mode, worldIndex );
		uiFriendHelpView.CommonPopupShow(false);
	}

	public void ShowRestoreLifeView()
	{
		UIRestoreLifeView uiRestoreLifeView = RestoreLifeView.GetComponent<UIRestoreLifeView>();
		uiRestoreLifeView.CommonPopupShow(false);
	}

	public void ShowMessage( string message, string extra = null )
	{
        CommonPopupView.GetComponent<UICommonPopup>().ShowText(message, extra);
	}

    /// <summary>
    /// Raises a fade-in at once and waits 0.8 s before toggling the lottery view, so the swap
    /// happens under the fade. Hiding the view restores the scene's BGMClip.
    /// </summary>
    public override void ShowLottoryView(bool bShow)
    {
        CitrusEventManager.instance.Raise(new SceneFader.SceneFaderEvent(SceneFader.SceneFaderEvent.Mode.FadeIn, 1f));

        UnityTimer.Start(this, 0.8f, () =>
            {
                LottoryView.gameObject.SetActive(bShow);
                if(bShow)
                {
                    Singleton<GameSoundManager>.Instance.PlayBGM(Singleton<GameSoundManager>.Instance.lottoryBGM);
                }
                else
                {
                    Singleton<GameSoundManager>.Instance.PlayBGM(this.BGMClip);
                }
            });
    }

    public override void ShowLottoryPreviewView()
    {
        LottoryPreviewView.GetComponent<UILottoryPreview>().Show();
    }

	public override void ShowRewards( List<int> Items, List<int> Count, int tipIndex = 0 )
	{
        CommonPopupView.GetComponent<UICommonPopup>().ShowReward(Items, Count, tipIndex);
	}

	public override void ShowLottoryReward( GameDataLottory reward )
	{
        UICommonPopup popupView = CommonPopupView.GetComponent<UICommonPopup>();
        popupView.ShowLottoryReward(reward);
	}

    public override void ShowSkinCollection(int petId)
    {
        SkinCollectionView.GetComponent<UISkinCollectionView>().UpdateInformation(petId);
    }

    /// <summary>
    /// Reading SkinCollectionView loads the view if it does not exist yet, so this check can create
    /// it.
    /// </summary>
    public override bool HaveSkinCollection()
    {
        return SkinCollectionView.activeInHierarchy;
    }

    public string TexturePath
    {
        get
        {
            return "Garfield/";
        }
    }

	/// <summary>
	/// Initializes every pool in Pools, then adds character pools chosen from the last visited
	/// level. A level of 101 or more loads both the monkey and elephant pools, 41 to 100 loads only
	/// the elephant pool, and lower levels load neither.
	/// </summary>
	protected override void Awake()
	{
		base.Awake();

		foreach( var pool in Pools )
		{
			PoolManager.Init( pool );
		}

		// Chapter1
		int currentLevel = UserStatusManager.Instance.GetLastVisitedLevel();
		if( LevelContainMonkey( currentLevel ) )
			PoolManager.Init( Resources.Load( "Pool/PoolBossMonkey" ) as GameObject );
		if( LevelContainElephant( currentLevel ) )
			PoolManager.Init( Resources.Load( "Pool/PoolBossElephant" ) as GameObject );

        // Keys combine L, R, D and U in a fixed order, and BlockEdgeArray must hold its 15 sprites
        // in exactly this order. A shorter list throws when indexed here.
        BlockEdgeDic.Add("D", BlockEdgeArray[0]);
        BlockEdgeDic.Add("DU", BlockEdgeArray[1]);
        BlockEdgeDic.Add("L", BlockEdgeArray[2]);
        BlockEdgeDic.Add("LD", BlockEdgeArray[3]);
        BlockEdgeDic.Add("LDU", BlockEdgeArray[4]);
        BlockEdgeDic.Add("LR", BlockEdgeArray[5]);
        BlockEdgeDic.Add("LRD", BlockEdgeArray[6]);
        BlockEdgeDic.Add("LRDU", BlockEdgeArray[7]);
        BlockEdgeDic.Add("LRU", BlockEdgeArray[8]);
        BlockEdgeDic.Add("LU", BlockEdgeArray[9]);
        BlockEdgeDic.Add("R", BlockEdgeArray[10]);
        BlockEdgeDic.Add("RD", BlockEdgeArray[11]);
        BlockEdgeDic.Add("RDU", BlockEdgeArray[12]);
        BlockEdgeDic.Add("RU", BlockEdgeArray[13]);
        BlockEdgeDic.Add("U", BlockEdgeArray[14]);
	}

	/// <summary>
	/// Rebuilds the level in place. Tweens, coroutines and board children are cleared, per-level
	/// counters and flags are zeroed, and then StartGame builds the new level. GameResetEvent is
	/// raised before StartGame so listeners drop old state first. GameStartEvent is raised after
	/// it, once Level and the pet exist.
	/// </summary>
	private void Reset()
	{
		// Tweens and coroutines are stopped first because the board objects they animate are
		// destroyed just below.
		DOTween.Clear( false );
		StopAllCoroutines();

		TransformUtility.KillChildren( PuzzleCounterRoot );
		Level = null;
        TransformUtility.KillChildren(PanUpperLayer);
        TransformUtility.KillChildren(NodeUpperLayer);
        TransformUtility.KillChildren(PuzzleSceneRoot);
        TransformUtility.KillChildren(PanLayer);
        mFlyingTargetingNode = 0;
        mLastBonusScoreCounter = 0;
        haveCostLife = false;
        GameLevelManager.Instance.HaveUseSkin = false;
        mLevelRewardItems = null;

        BGDarker.gameObject.SetActive(false);
        BGDarkerPan.gameObject.SetActive(false);

		CitrusEventManager.instance.Raise( new GameResetEvent() );

        StopBGM();
        StartGame();

		CitrusEventManager.instance.Raise( new GameStartEvent() );
    }

	public class GameResetEvent : CitrusGameEvent { }
	public class GameStartEvent : CitrusGameEvent { }

	/// <summary>
	/// Each listener added here has a matching removal in OnDisable, so a disabled scene receives
	/// none of these events.
	/// </summary>
	void OnEnable()
	{
		CitrusEventManager.instance.AddListener<PuzzleOverlayShowEvent>(OnPuzzleEndEvent, false);
		CitrusEventManager.instance.AddListener<UnloadCharacterEvent>(OnUnloadCharacterEvent, false);
		CitrusEventManager.instance.AddListener<ShowMessageEvent>(OnShowMessageEvent, false);
        CitrusEventManager.instance.AddListener<ShowRewardEvent>(OnShowRewardEvent, false);
        CitrusEventManager.instance.AddListener<ShowAskForStaminaEvent>(OnShowAskForStaminaEvent, false);
        CitrusEventManager.instance.AddListener<ShowNoStaminaEvent>(OnShowNoStaminaEvent, false);
        CitrusEventManager.instance.AddListener<ShowSendStaminaEvent>(OnShowSendStaminaEvent, false);
		CitrusEventManager.instance.AddListener<ShowDiamondEvent>(OnShowDiamondEvent, false);
		CitrusEventManager.instance.AddListener<ShowGoldEvent>(OnShowGoldEvent, false);
		CitrusEventManager.instance.AddListener<ShowFreeSkinEvent>(OnShowFreeSkinEvent, false);
		CitrusEventManager.instance.AddListener<BlockUserInput>(OnBlockUserInput, false);
		CitrusEventManager.instance.AddListener<ShowAchievementEvent>(OnShowAchievementEvent, false);
		CitrusEventManager.instance.AddListener<ShowElementDetailEvent>(OnShowElementDetailEvent, false);
		CitrusEventManager.instance.AddListener<ShareFinishedEvent>(OnShareFinishedEvent, false);
        CitrusEventManager.instance.AddListener<ShowConfirmationEvent>(OnShowConfirmationEvent, false);
    }

    void OnDisable()
	{
		CitrusEventManager.instance.RemoveListener<PuzzleOverlayShowEvent>(OnPuzzleEndEvent);
		CitrusEventManager.instance.RemoveListener<UnloadCharacterEvent>(OnUnloadCharacterEvent);
		CitrusEventManager.instance.RemoveListener<ShowMessageEvent>(OnShowMessageEvent);
        CitrusEventManager.instance.RemoveListener<ShowRewardEvent>(OnShowRewardEvent);
        CitrusEventManager.instance.RemoveListener<ShowAskForStaminaEvent>(OnShowAskForStaminaEvent);
        CitrusEventManager.instance.RemoveListener<ShowNoStaminaEvent>(OnShowNoStaminaEvent);
        CitrusEventManager.instance.RemoveListener<ShowSendStaminaEvent>(OnShowSendStaminaEvent);
		CitrusEventManager.instance.RemoveListener<ShowGoldEvent>(OnShowGoldEvent);
		CitrusEventManager.instance.RemoveListener<ShowDiamondEvent>(OnShowDiamondEvent);
		CitrusEventManager.instance.RemoveListener<ShowFreeSkinEvent>(OnShowFreeSkinEvent);
		CitrusEventManager.instance.RemoveListener<BlockUserInput>(OnBlockUserInput);
		CitrusEventManager.instance.RemoveListener<ShowAchievementEvent>(OnShowAchievementEvent);
		CitrusEventManager.instance.RemoveListener<ShowElementDetailEvent>(OnShowElementDetailEvent);
		CitrusEventManager.instance.RemoveListener<ShareFinishedEvent>(OnShareFinishedEvent);
        CitrusEventManager.instance.RemoveListener<ShowConfirmationEvent>(OnShowConfirmationEvent);
    }

	/// <summary>
	/// bBlockInput turns the shield on or off, and bImage shows or hides its children, so input can
	/// be blocked without anything visible.
	/// </summary>
	void OnBlockUserInput( BlockUserInput e )
	{
		BlockInputView.SetActive( e.bBlockInput );
		for( int i = 0; i < BlockInputView.transform.childCount; ++i )
		{
			BlockInputView.transform.GetChild( i ).gameObject.SetActive( e.bImage );
		}
	}

	public override GameObject ShowChestView()
	{
		ChestView.SetActive( true );
		return ChestView;
	}

	/// <summary>
	/// Reading ChestView loads the chest object on first use, so this check can create it.
	/// </summary>
	public override bool HaveChestView()
	{
		return ChestView.activeSelf;
	}

	public void ShowAchievementView()
	{
		AchievementView.GetComponent<UIAchievement>().Show();
	}

	void OnShowMessageEvent( ShowMessageEvent e )
	{
		ShowMessage( e.message, e.extra );
	}

    void OnShowConfirmationEvent(ShowConfirmationEvent e)
    {
        ShowConfirmationView(e.info, e.yesCallback);
    }

	void OnShowAchievementEvent( ShowAchievementEvent e )
	{
		ShowAchievementView();
	}

	void OnShowElementDetailEvent( ShowElementDetailEvent e )
	{
		ElementDetailView.GetComponent<UIElementDetailView>().Show();
	}

    void OnShowRewardEvent(ShowRewardEvent e)
    {
        ShowRewards(e.ItemIds, e.ItemCounts);
    }

    void OnShowAskForStaminaEvent(ShowAskForStaminaEvent e)
    {
        ShowFriendHelpView(UIFriendHelpView.FriendHelpMode.AskForStamina);
    }

    void OnShowSendStaminaEvent(ShowSendStaminaEvent e)
    {
        ShowFriendHelpView(UIFriendHelpView.FriendHelpMode.SendStamina);
    }

    void OnShowNoStaminaEvent( ShowNoStaminaEvent e )
	{
		ShowRestoreLifeView();
	}

	void OnShowDiamondEvent( ShowDiamondEvent e )
	{
        ShowDiamondView();
        Singleton<BIUtility>.Instance.LinkIAP();
	}

	void OnShowGoldEvent( ShowGoldEvent e )
	{
		ShowGoldView();
	}

	void OnShowFreeSkinEvent( ShowFreeSkinEvent e )
	{
		ShowFreeSkinView();
	}
	
	/// <summary>
	/// Reacts to the overlay-hide event raised near the end of a win. Setting the animator's bHide
	/// slides the board away.
	/// </summary>
	void OnPuzzleEndEvent( PuzzleOverlayShowEvent e )
	{
		if( !e.Show && e.HideGrid )
		{
			NodeMoveRoot.GetComponent<Animator>().SetBool( "bHide", true );
		}
	}
	
	/// <summary>
	/// Returns the pet to its pool; PetInstance is not cleared.
	/// </summary>
	void OnUnloadCharacterEvent( UnloadCharacterEvent e )
	{
		UnloadObject( PetInstance.gameObject );
	}

	/// <summary>
	/// Any share mode other than GetCharacter leaves the level through Quit(false), which keeps
	/// GoToNextLevel and ShowPopup as they were.
	/// </summary>
	void OnShareFinishedEvent( ShareFinishedEvent e )
	{
		if( e.mode != FacebookShareMode.GetCharacter )
		{
			Quit( false );
		}
	}

    /// <summary>
    /// Plays the pan's "Dither" animation; ShowShuffle calls it after its delay.
    /// </summary>
    public void DitherPan()
    {
        NodeMoveRoot.GetComponent<Animator>().SetTrigger("Dither");
    }
	
    /// <summary>
    /// Priority order is ForceLevel, then the saved level, then 1. For example, ForceLevel 0 with
    /// saved level 12 gives 12, and both below 1 gives 1.
    /// </summary>
    public int GetCurrentLevel()
    {
        int packageLevel = UserStatusManager.Instance.GetLastVisitedLevel();

        if( ForceLevel >= 1 ) return ForceLevel;
        else if (packageLevel >= 1) return packageLevel;
        else return  1;
    }

	/// <summary>
	/// Level must already exist, so this is valid only after StartGame.
	/// </summary>
	public LevelData GetCurrentLevelData()
	{
		return Level.LData;
	}

	public PuzzleSceneInstance GetScene(int id = 0)
	{
	    return PuzzleSceneRoot.GetComponent<GamePuzzleScene>().SceneInstance;
	}

	/// <summary>
	/// Builds the board from the current Level's data, so Level must be assigned before this call.
	/// </summary>
	private void InitBlocks( PuzzleGameLevel level )
	{
        PuzzleSceneRoot.GetComponent<GamePuzzleScene>().InitLevel(GetCurrentLevelData());
	}

    /// <summary>
    /// Order matters here. The pet must exist before AllyCD and CheckCost read its ally id. Level
    /// must exist before the background, board, boosts and counters are built. bFreeSkin must be
    /// set before CheckCost consumes it. State becomes Starting so the next Update runs the intro.
    /// </summary>
    private void StartGame()
    {
		State = GameState.Starting;

		// Uses the chosen skin prefab if GameLevelManager has one, otherwise petPrefabName.
		// CheckCost later sets PetPrefeb to null, so the choice applies to this start only.
		PetInstance = LoadObject( string.IsNullOrEmpty( GameLevelManager.Instance.PetPrefeb ) ? petPrefabName : GameLevelManager.Instance.PetPrefeb ).GetComponent<CharacterAnimControll>();
		PetInstance.transform.SetParent( CharacterRoot, false );
		TransformUtility.SetIdentityLocal( PetInstance.transform );
        PetInstance.transform.localScale = Vector3.one * 1.2f;

		AllyCD.InitWithId( PetInstance.AllyId );

		Level = new PuzzleGameLevel( GetCurrentLevel() );
	    if (Level != null)
	    {
		    // World index comes from the zero-based level index. World 0 uses the tutorial
		    // background, and world 3, for example, loads "MapImages/maj_map3".
		    int worldIndex = GameLevelManager.Instance.ChangeLevelToWorld( Level.Id - 1 );

		    if( worldIndex == 0 )
			    BG.texture = Resources.Load<Texture>( "MapImages/tutor_map_bg" );
		    else
			    BG.texture = Resources.Load<Texture>( "MapImages/maj_map" + worldIndex );

		    InitBlocks( Level );

			// Item generation
			foreach( int id in GameLevelManager.Instance.GoLevelItems )
			{
				PuzzleNodeInstance.NodeKey key = new PuzzleNodeInstance.NodeKey();
				key.Prop.Type = PuzzleNodeInstance.NodeType.Item;
				key.Force = true;
				key.AutoPopDelay = 0f;
				switch( id )
				{
				case 401:
					// Integer Random.Range excludes its upper bound, so this picks 0 or 1, giving
					// V1 or H1 with equal chance.
					key.Prop.Item = UnityEngine.Random.Range( 0, 2 ) == 0 ? PuzzleNodeInstance.ItemType.V1 : PuzzleNodeInstance.ItemType.H1;
					break;
				case 402:
					key.Prop.Item = PuzzleNodeInstance.ItemType.Area3;
					break;
				case 403:
					break;
				default:
					GameDebug.LogError( "Item id is changed. Check GameData!!!" );
					break;
				}
				GetScene().AddStartBoost( key );

			}

			// Target Initiation
			for( int i = 0; i < Level.Targets.Count; ++i )
			{
				PuzzleGameLevel.Target target = Level.Targets[i];

				PuzzleCounter puzzleCounter = GameObject.Instantiate( PuzzleCounterTopPrefeb ).GetComponent<PuzzleCounter>();
				puzzleCounter.Type = target.Type;
				puzzleCounter.TargetId = i;
				puzzleCounter.transform.SetParent( PuzzleCounterRoot, false );

				puzzleCounter = GameObject.Instantiate( PuzzleCounterPrefeb ).GetComponent<PuzzleCounter>();
				puzzleCounter.Type = target.Type;
				puzzleCounter.TargetId = i;
				puzzleCounter.transform.SetParent( GameTargeting.Grid.transform, false );
			}
	    }

        GetScene().OnStartGame();
        
        // Forces canvas layout now, so the newly parented counters have their positions this
        // frame.
        Canvas.ForceUpdateCanvases();
        PostCloseFriendView();
        
        StartBGM();

		// The free-skin flag is one-shot: it is copied locally and cleared on the manager.
		if (GameLevelManager.Instance.FreeSkin)
		{
			bFreeSkin = true;
			GameLevelManager.Instance.FreeSkin = false;
		}
		else
		{
			bFreeSkin = false;
		}

		UserStatusManager.Instance.SetHaveNewSkin( 0 );

		CheckCost();

		ResetTipBools();
	}

	public void StartBGM()
	{
		Singleton<GameSoundManager>.Instance.PlayBGM( BGMClip );
	}

	public void StopBGM()
	{
		Singleton<GameSoundManager>.Instance.StopBGM();
    }

	/// <summary>
	/// Entry point for the scene: fades the screen in from black and starts the first level through
	/// Reset.
	/// </summary>
	void Start()
	{
		CitrusEventManager.instance.Raise( new SceneFader.SceneFaderEvent( SceneFader.SceneFaderEvent.Mode.FadeOut ) );

        Reset();
	}

    void UpdateScene()
    { }

	/// <summary>
	/// Update sees Reseting on the next frame and calls LeaveScene, which reloads the level or
	/// shows the no-stamina popup.
	/// </summary>
	public void ResetLevel()
	{
	    State = GameState.Reseting;
	}

	/// <summary>
	/// Update sees Leave on the next frame and goes back to the main menu through LeaveScene. The
	/// default resetFlag also clears the manager's next-level and popup flags.
	/// </summary>
	public void Quit( bool resetFlag = true )
	{
		State = GameState.Leave;

		if( resetFlag )
		{
			GameLevelManager.Instance.GoToNextLevel = false;
			GameLevelManager.Instance.ShowPopup = false;
		}
	}

	public void EarlyQuit()
	{
		StartCoroutine( crEarlyQuit() );
	}

	/// <summary>
	/// Reports the quit and closes the confirmation. It then waits until the leave popup has left
	/// the pool before marking the level lost and moving to GameOver, whose loss branch hides the
	/// overlay.
	/// </summary>
	IEnumerator crEarlyQuit()
	{
		Singleton<BIUtility>.Instance.QuitGame( GameLevelManager.Instance.HaveUseSkin );
		CitrusEventManager.instance.Raise(new ConfirmationCloseEvent());

		while( _leaveConfirmationView != null && PoolBoss.IsActive( _leaveConfirmationView ) ) yield return null;

        Level.SetWinStatus(false);
        Singleton<BIUtility>.Instance.FailGame(BIUtility.GameFailType.QuitLevelFail, GameLevelManager.Instance.HaveUseSkin);
        State = GameState.GameOver;
	}

    /// <summary>
    /// Clears every timer, tween and coroutine first, so no pending callback can change State after
    /// the scene switch starts. Reseting with enough stamina reloads the level, and Reseting
    /// without stamina only raises the no-stamina popup and stays in the scene. Any other state
    /// loads the main menu. For example, a cost of 1 with 0 stamina and no unlimited lives shows
    /// the popup.
    /// </summary>
    void LeaveScene()
    {
        GameDebug.Log("Leaving Scene...");
		Singleton<UnityTimer>.Instance.ClearALL();
		DOTween.KillAll(false);
		StopAllCoroutines();

		int staminaCost = GameValueManager.Instance.GetValue( (int)GameValueManager.ValueID.LevelStaminaCost ).Value;
		bool haveStamina = UserStatusManager.Instance.HaveUnlimitedStamina() || UserItemManager.Instance.GetCount( UserItemManager.staminaId ) >= staminaCost;

        if( State == GameState.Reseting && haveStamina )
        {
            UILoadLevelManager.LoadLevle(GetFaderLayer(), true);
        }
		else if( State == GameState.Reseting && !haveStamina)
		{
			CitrusEventManager.instance.Raise( new ShowNoStaminaEvent() );
		}
		else
		{
			UILoadLevelManager.LoadMainMenu(true, GetFaderLayer());
		}

        State = GameState.None;
    }

    /// <summary>
    /// LoadNode and LoadObject check this before spawning.
    /// </summary>
    public bool CanLoadObject()
    {
		return true;
    }

    /// <summary>
    /// States in which the board scene may advance: normal play and the stages that finish a level.
    /// </summary>
    public bool CanUpdateScene()
    {
		return State == GameState.Running
			|| State == GameState.Ending
			|| State == GameState.LastBonusStart
			|| State == GameState.InLastBouns;
	}

	void Update()
    {
		// Seconds since the last landing sound; PlayLandSFX resets it.
		mLandingSFXCD += Time.deltaTime;

		if( State == GameState.Starting )
		{
			// Cleared at once, so the intro is started only one time. Running is set only when the
			// intro's completion callback runs.
			State = GameState.None;

		    // A level flagged FullMp, or a boosted start, fills the ally's MP once the player is
		    // first allowed to click.
		    if (Level.LData.FullMp == 1 || GameLevelManager.Instance.bBoosted)
		        StartCoroutine(crMaxMP());

			GameTargeting.Play( () =>
			    {
					GameTargeting.gameObject.SetActive( false );
					State = GameState.Running;

					int level = UserStatusManager.Instance.GetLastVisitedLevel();
					// The booster tutorial is checked only when the enter-level tutorial did not
					// start and the start was boosted.
					if( !GameTutorialMain.Instance.CheckTutorialToggleEnterLevel( level ) )
					{
						if (GameLevelManager.Instance.bBoosted)
							GameTutorialMain.Instance.CheckTutorialBooster( level );
					}

					// Cleared after the intro, because crMaxMP's condition above has already read
					// it.
					GameLevelManager.Instance.bBoosted = false;
				} );
		}
		else if( State == GameState.Running )
		{
            // With the AutoPlay global on, each frame in which clicks are allowed taps one random
            // block. It goes through the same pop group and move step as a real tap.
            if( Singleton<KeplerGlobals>.Instance.AutoPlay && CanPlayerClick() )
            {
                mAutoPlayCounter = 0;

                List<PuzzleBlock> blocks = GetScene().PuzzleBlocks;
                PuzzleBlock block = blocks[UnityEngine.Random.Range( 0, blocks.Count )];
                if( block.ValidBlock() && block.StayingNode != null )
                {
                    PuzzlePopGroupClick popGroup = new PuzzlePopGroupClick( block.StayingNode, 1 );
                    if( popGroup.CanPop() )
                    {
                        popGroup.Pop( true );
                        GetScene().PlayerClicked = PuzzleSceneInstance.PlayerClickType.Puzzle;

                        Instance.AddMoveStep( 1 );
                    }
                }
            }
            mAutoPlayCounter += Time.deltaTime;

            UpdateScene();
		}
        else if( State == GameState.Ending )
		{
			// Finishing waits until the board is idle, no node is flying to a counter, and the pet
			// is idle or in its ready-skill idle.
			bool sceneIdle = GetScene().FSM.IsInState( PuzzleSceneFSM.StateUniqueId.Idle );
            if ( sceneIdle && !HasFlyingNode() )
            {
				if( PetInstance.IsInIdle() || PetInstance.IsInReadySkillIdle() )
				{
					UnityTimer.Start(this, 0.5f, () =>
					{
						PetInstance.ForceIdle();

						if( !Level.TrueForWin )
						{
							// On a loss, a dead board goes straight to GameOver with a move-limit
							// failure. Otherwise State stays None while PlusStepView offers more
							// moves.
							if( GetScene().CheckPanNodeState( false ) == PuzzleSceneInstance.PanNodeState.Dead )
							{
								Singleton<BIUtility>.Instance.FailGame( BIUtility.GameFailType.MoveLimitFail, GameLevelManager.Instance.HaveUseSkin );
								State = GameState.GameOver;
							}
							else
							{
								State = GameState.None;
								PlusStepView.Show();
							}
						}
						else
						{
							// On a win: one stamina is granted, the rainbow gift is shown, and
							// moves are reported. For example, LData.Move 30 with 12 left reports
							// 18 used. The last bonus starts 1 s later.
							UserItemManager.Instance.TryToAddStamina( 1 );
							RainbowGift.SetActive( true );
							Singleton<GameSoundManager>.Instance.Play( this.SFXRainbowGife, 0.1f, true, GameSoundManager.SFXPriority.Kickable, GameSoundManager.SFXSourceType.Basic );

							int stepLeft = Level.GetLimitCounter( LimitType.Move );
							int moveUsed = Level.LData.Move - stepLeft;

							GameDebug.Log( "Move Left is " + stepLeft + " Move Used is " + moveUsed );
							Singleton<BIUtility>.Instance.FinishGame( stepLeft, moveUsed, GameLevelManager.Instance.HaveUseSkin );

							UnityTimer.Start( this, 1, () => { State = GameState.LastBonusStart; } );
						}
					} );

					// Music drops to 0.7 over 1 s. State becomes None before the 0.5 s timer
					// fires, so this branch schedules its work only once.
					CitrusEventManager.instance.Raise(new MusicVolumeEvent(0.7f, 1f));
					State = GameState.None;
				}
            }
		}
		else if( State == GameState.LastBonusStart )
		{
			mLastBounsSPCounter += Time.deltaTime;

			// Each LastBonusSpeed interval turns one leftover move into an item on a random normal
			// block, counting the move as a tap does. With no normal block left, a large step uses
			// up the remaining moves, so the next frame moves on to InLastBouns.
			int leftStep = Level.GetLimitCounter( LimitType.Move );
			if( leftStep > 0 && mLastBounsSPCounter > this.LastBonusSpeed )
			{
				if( CreateALastBouns() )
				{
					mLastBounsSPCounter = 0;

					AddMoveStep( 1 );
					Level.GetStepEndScore( leftStep );
				}
				else
				{
					AddMoveStep( 9999 );
				}
			}
            else if (leftStep <= 0)
            {
				State = GameState.InLastBouns;
            }
		}
		else if( State == GameState.InLastBouns )
		{
			// Item nodes on the board are popped in waves until none remain and the board is idle.
			// Only then are the win results computed and saved.
			mLastBonusLaunchingCounter += Time.deltaTime;
			List<PuzzleBlockInstance> itemBlocks = GetScene().GetItemBlocks();

			if( itemBlocks.Count == 0 && GetScene().FSM.IsInState( PuzzleSceneFSM.StateUniqueId.Idle ) )
			{
				State = GameState.None;

				PuzzleGameEndUI.gameObject.SetActive( true );
				// A won level is lifted to at least the one-star score. The rewards, the end screen
				// and the saved score therefore never show a win with zero stars.
				if( Level.GameScore < Level.LData.MLevelData.star1 )
				{
					Level.AddScore( Level.LData.MLevelData.star1 - Level.GameScore );
				}
				// Rewards and isFirstTime both read the previously saved star count. They must run
				// before SetLevelStarNum below overwrites it.
				mLevelRewardItems = GainLevelReward();

				Singleton<RankUtility>.Instance.ResetDefeatedFriendScore();
				List<FriendScore> lstFriendScore = Singleton<RankUtility>.Instance.GetCurrentFriendScoreList( Level.Id, Level.GameScore );
				UserStatusManager.Instance.TryToSetClearedLevel( Level.Id );
				int starScoreBonus = Level.GetStepEndScore( 1 );

				int earnedStarNum = Level.GetStarsNum();
				int oldStarNum = UserDataManager.Instance.LevelDataSave.GetLevelStarNum( Level.Id );
                // True when no stars were saved for this level before; the end screen receives the
                // opposite as its repeat flag.
                bool isFirstTime = oldStarNum > 0 ? false : true;

                PuzzleGameEndUI.SetWin( true, Level.GameScore, mLevelRewardItems, earnedStarNum, !isFirstTime );
				PuzzleGameEndUI.UpdateRank( lstFriendScore );

				UserDataManager.Instance.LevelDataSave.SetLevelStarNum(Level.Id, earnedStarNum);
				UserDataManager.Instance.LevelDataSave.SetLevelScores( Level.Id, Level.GameScore );
				
				Singleton<NetworkHost>.Instance.UploadAllUserData(false);
				Singleton<RankUtility>.Instance.ResetFetchCount();
				Singleton<RankUtility>.Instance.StartCoroutine( Singleton<RankUtility>.Instance.crSetScore( UserStatusManager.Instance.GetLastVisitedLevel(), Level.GameScore ) );

				// After 0.5 s, three timers run from that point: grid hide, GameOver and the
				// character UI event. With the default delays these land at 1.5 s, 3.5 s and 2.5
				// s.
				UnityTimer.Start( Instance, 0.5f, () =>
				{
					UnityTimer.Start( this, LastBonusHidePanDelay,
						() =>
						{
                            var e = new PuzzleOverlayShowEvent(false, true, true, true);
                            e.HideGrid = true;
                            CitrusEventManager.instance.Raise(e);
						} );

					UnityTimer.Start( this, LastBonusToGameOverDelay, () => { State = GameState.GameOver; } );
					UnityTimer.Start( this, CharaTableHideDelay, () => { CitrusEventManager.instance.Raise( new UIAllyCD.CharaUIEvent() ); } );
				} );
			}
			else if( mLastBonusLaunchingCounter > this.LastBounsLaunchingSpeed )
			{
				foreach( var item in itemBlocks)
				{
					// Each pass schedules an auto-pop on every item that can self-pop and has no
					// delay yet. The launch timer restarts only when at least one is scheduled.
					PuzzlePoppingMethod method = item.StayingNode.CreatePoppingMethod( PuzzlePoppingMethod.ElimitateType.SelfPop );
					if( item.StayingNode.CanPop( method )
						&& item.StayingNode.AutoPopDelay.Equals( 0f ) )
					{
						// Delays are random so the items do not all go off together. Five or more
						// items spread over up to 1.5 s; fewer spread over up to 0.5 s.
						item.StayingNode.SceneNode.SetAutoPop( UnityEngine.Random.Range( 0f, itemBlocks.Count >= 5 ? 1.5f : 0.5f ) );
						mLastBonusLaunchingCounter = 0;
					}
				}
			}
		}
        else if( State == GameState.GameOver)
        {
			// Runs once, then State returns to None. A win plays the win sound after 0.35 s and
			// opens the end screen. A loss hides the overlay and raises the character UI event.
			CitrusEventManager.instance.Raise( new MusicVolumeEvent( 0f, 1f ) );
            if( Level.TrueForWin )
            {
				UnityTimer.Start(this, 0.35f, () => { Instance.PlayWinSound( ); } );
				PuzzleGameEndUI.Show();
            }
            else
            {
                CitrusEventManager.instance.Raise(new PuzzleOverlayShowEvent(false, false, true, true));
                CitrusEventManager.instance.Raise(new UIAllyCD.CharaUIEvent());
            }

            State = GameState.None;
        }
		else if( State == GameState.Reseting)
		{
			LeaveScene();
		}
		else if( State == GameState.Leave )
		{
            // LeaveScene already sets None; it is set again here for this branch.
            LeaveScene();
			State = GameState.None;
		}
    }

    IEnumerator crMaxMP()
    {
        // Waits until the board accepts clicks, so the MP fill happens after the intro and the
        // first settle.
        while (!CanPlayerClick())
            yield return null;

        GetScene().GetAlly().ForceMaxMP();
    }

    public void ShowGameFail()
    {
        // Shows the fail screen only for a loss, with a tip chosen by DetermineTipIndex.
        if (!Level.TrueForWin)
        {
			int tipIndex = DetermineTipIndex();
			PuzzleGameFail.UpdateUI( tipIndex );
			PuzzleGameFail.Show();
        }
    }

	/// <summary>
	/// Offers tips only for aids not used this level. For example, with the skin used, 1 or 2 is
	/// picked with equal chance. If all three were used, any of 0 to 2 can be picked.
	/// </summary>
	private int DetermineTipIndex()
	{
		List<int> validTipIndex = new List<int>();
		if( !bHaveUsedSkin )
		{
			validTipIndex.Add( 0 );
		}
		if( !bHaveUsedPlusFive )
		{
			validTipIndex.Add( 1 );
		}
		if( !bHaveUsedBattleItem )
		{
			validTipIndex.Add( 2 );
		}

		if( validTipIndex.Count == 0 )
		{
			validTipIndex.Add( 0 );
			validTipIndex.Add( 1 );
			validTipIndex.Add( 2 );
		}

		return validTipIndex[ UnityEngine.Random.Range( 0, validTipIndex.Count ) ];
	}

	void ResetTipBools()
	{
		bHaveUsedSkin = false;
		bHaveUsedPlusFive = false;
		bHaveUsedBattleItem = false;
	}

	public void UseSkin()
	{
		bHaveUsedSkin = true;
	}

	public void UsePlusFive()
	{
		bHaveUsedPlusFive = true;
	}

	public void UseBattleItem()
	{
		bHaveUsedBattleItem = true;
	}

    /// <summary>
    /// Waits for the fail screen to close, pauses 0.4 s, then opens the load view for the same
    /// level id.
    /// </summary>
    public IEnumerator crRetryLevel()
    {
        while( PuzzleGameFail.IsActive() )
        {
            yield return null;
        }

        yield return new WaitForSeconds( 0.4f );
        LoadLevelView.gameObject.SetActive( true );
        LoadLevelView.Show( Level.Id );
    }
    
    public void ResetGame()
    {
		State = GameState.Reseting;
    }

	protected float mAutoPlayCounter;
	/// <summary>
	/// Counts last-bonus items created since Reset and sets the rising bonus score.
	/// </summary>
	private int mLastBonusScoreCounter;
	public bool Force99Move = false;
	/// <summary>
	/// Turns one leftover move into a random line or area item on a random normal block, then shows
	/// the effect, sound and added score. Returns false when there is no normal block, and the
	/// caller then uses up all remaining moves.
	/// </summary>
	protected bool CreateALastBouns( float launcingTime = 0 )
	{
		List<PuzzleBlockInstance> blocks = GetScene().GetNormalBlocks();
		if( blocks.Count > 0 )
		{
			PuzzleNodeInstance.NodeKey key = new PuzzleNodeInstance.NodeKey();
			key.Force = true;
			key.Prop.Type = PuzzleNodeInstance.NodeType.Item;
			// Integer Random.Range excludes 3, so each of the three cases can be chosen and each
			// sets an item.
			int item = UnityEngine.Random.Range( 0, 3 );
			switch( item )
			{
			case 0: key.Prop.Item = PuzzleNodeInstance.ItemType.H1;		break;
			case 1: key.Prop.Item = PuzzleNodeInstance.ItemType.V1;		break;
            case 2: key.Prop.Item = PuzzleNodeInstance.ItemType.Area3;  break;
			}
			key.Force = true;

			PuzzleBlockInstance blockInstance = blocks[ UnityEngine.Random.Range( 0, blocks.Count ) ];
			key.GeneratingEff = "FX_LastBouns_Target";
			blockInstance.ExecuteKey( key );

			GameUtility.PlayPooledAuto( "FX_LastBouns_Number", GameMain.Instance.GetPopEffLayer( "FX_LastBouns_Number" ), LastBounsEffStartPoint.position, Vector3.one, Quaternion.identity, null, 1f );

			Singleton<GameSoundManager>.Instance.Play( this.LastBonusSFX, 0.1f, true, GameSoundManager.SFXPriority.Kickable, GameSoundManager.SFXSourceType.Basic );
			// Each bonus item is worth 400 more than the last: 1000, 1400, 1800 and so on. The
			// counter is incremented after it is read.
			int addScore = 1000 + 400 * mLastBonusScoreCounter++;
			Level.AddScore(addScore);
            // The popup appears half a block above the block's centre, converted to world space
            // through the block's parent.
            ShowAddScore(addScore, blockInstance.SceneBlock.transform.parent.TransformPoint(blockInstance.SceneBlock.transform.localPosition + new Vector3(0f, GameMain.Instance.GetBlockSize().y * 0.5f, 0f)));
			
			return true;
		}
		return false;
	}

	/// <summary>
	/// False when no picker is set, so taps in Picking state do nothing without one.
	/// </summary>
	protected bool NotifyScreenPicker( PuzzleNodeInstance node )
	{
		return mScreenPicker != null && mScreenPicker.OnPickNode( node );
	}

	public void ResetPuzzle()
	{ GetScene().Shuffle(); }

	/// <summary>
	/// Picking counts as running so that taps reach the picker.
	/// </summary>
	public bool IsGameRunning()
	{
		return State == GameState.Running || State == GameState.Picking;
	}

	/// <summary>
	/// Pausing is refused while an item pick is in progress, even though clicks are allowed then.
	/// </summary>
	public bool CanPlayerPause()
	{
		return CanPlayerClick() && !( State == GameState.Picking );
	}

	/// <summary>
	/// Every condition must hold. The game must be running, not pre-won, with the board idle and
	/// within limits. No click may be pending on the scene or held in mClickingGroup. The pet must
	/// allow clicks, and a null pet passes.
	/// </summary>
	public bool CanPlayerClick( )
	{
		return IsGameRunning()
			&& !Level.PreWin
			&& GetScene().IsInIdle()
            && !Level.ReachLimit()
			&& GetScene().PlayerClicked == PuzzleSceneInstance.PlayerClickType.None
            && mClickingGroup == null
			&& ( PetInstance == null || PetInstance.CanPlayerClick() );
	}

	/// <summary>
	/// In Running state, pressing builds a pop group from the node. A valid group is tinted gray
	/// until release; an invalid one plays the error sound and, for normal nodes, a short wobble.
	/// In Picking state, the tap goes to the picker instead.
	/// </summary>
	public void OnPlayerPointerDown( PuzzleNodeInstance node )
	{
		if( !CanPlayerClick() )
			return;

		if( State == GameState.Running )
		{
			if( node != null && node.StayingBlock != null 
				&& node.CanPop( new PuzzlePoppingMethod( 1, PuzzleNodeInstance.NodeValue.None, PuzzleNodeInstance.NodeType.None, PuzzlePoppingMethod.ElimitateType.PlayerClick ) )
			  )
			{
				mClickingGroup = new PuzzlePopGroupClick( node );
				if( mClickingGroup.CanPop() )
				{
					foreach( var popNode in mClickingGroup.PopList )
					{
						// Tweens on each member are stopped before the gray tint is applied.
						popNode.SceneNode.DOKill();
                        popNode.SceneNode.GetComponent<Image>().color = Color.gray;
					}
				}
				else
				{
					mClickingGroup = null;
                    Singleton<GameSoundManager>.Instance.Play(SFXErrorEliminate, 0.1f, true, GameSoundManager.SFXPriority.Kickable, GameSoundManager.SFXSourceType.Basic);
                    if (node.IsNormalNode())
                    {
                        Transform node_trans = node.SceneNode.transform;
                        Sequence seq = DOTween.Sequence();
                        // The wobble turns the node 5° one way, 5° the other, then back to its
                        // default angle, over 0.4 s in total.
                        seq.Append( node_trans.DOLocalRotate( new Vector3( 0f, 0f, node.SceneNode.GetDefaultRotation() - 5f), 0.1f) );
                        seq.Append( node_trans.DOLocalRotate( new Vector3( 0f, 0f, node.SceneNode.GetDefaultRotation() + 5f), 0.2f ) );
                        seq.Append( node_trans.DOLocalRotate( new Vector3( 0f, 0f, node.SceneNode.GetDefaultRotation() ), 0.1f ) );
                    }
                }
			}
		}
		else if( State == GameState.Picking )
		{
			if( NotifyScreenPicker( node ) )
			{
				// Marking an item click makes CanPlayerClick false until the scene clears it,
				// which blocks further picks.
				GetScene().PlayerClicked = PuzzleSceneInstance.PlayerClickType.Item;
				GameTutorialMain.Instance.CheckIsTutorialBtn( 0 );
			}
		}
	}

	/// <summary>
	/// Releasing on the same node that was pressed pops the group and costs one move. Releasing
	/// elsewhere only removes the tint, so sliding off cancels the tap. mClickingGroup is cleared
	/// in both cases.
	/// </summary>
	public void OnPlayerPointerUp( PuzzleNodeInstance node )
	{
        if (mClickingGroup != null)
        {
            foreach( var popNode in mClickingGroup.PopList )
            {
                popNode.SceneNode.GetComponent<Image>().color = Color.white;
            }

            if( node == mClickingGroup.Trigger )
            {
                GameTutorialMain.Instance.CheckIsTutorialBtn( 0 );
                // The plain pop sound is skipped for groups that merge into an item.
                if ( node.IsNormalNode() && SFXNormalEliminate != null && !mClickingGroup.IsMergeToItem() )
                {
                    Singleton<GameSoundManager>.Instance.Play( this.SFXNormalEliminate, 0.1f, true, GameSoundManager.SFXPriority.Kickable, GameSoundManager.SFXSourceType.Basic );
                }

                mClickingGroup.Pop( true );
                GetScene().PlayerClicked = PuzzleSceneInstance.PlayerClickType.Puzzle;

                Instance.AddMoveStep(1);
            }
        }
        mClickingGroup = null;
	}

    #region Character
    /// <summary>
    /// Makes CheckCost charge skin and stamina once per start; Reset sets it back to false.
    /// </summary>
    bool haveCostLife = false;
    /// <summary>
    /// Runs in three steps. First, for a skin chosen on the map, it records a skin use when the
    /// skin is free or when the count of item 0 covers its cost, clears the choice and refreshes
    /// resources. Next, it takes one level's stamina unless lives are unlimited. Last, it records
    /// the character as most recently used. A character that is not owned consumes one coupon
    /// instead, and once coupons run out the last owned character becomes the most recent again.
    /// </summary>
    void CheckCost()
    {
		int allyId = PetInstance.AllyId;
		GameDataCharacterAlly ally = GameSkillManager.Instance.LoadAlly( allyId );

		// Skin
		if( !haveCostLife && !string.IsNullOrEmpty( GameLevelManager.Instance.PetPrefeb ) )
		{
			int cost = ally.Cost;
            // The count of item 0 is compared with the ally's cost.
            var haveCash = UserItemManager.Instance.GetCount(0) >= cost;
			if( bFreeSkin )
			{
				GameDebug.Log( "This is a free skin" );
				bFreeSkin = false;
				// A use is recorded only for skins with a positive cost, whether free or paid.
				if( cost > 0 )
				{
					UserStatusManager.Instance.SetSkinUses( UserStatusManager.Instance.GetSkinUses() + 1 );
					Singleton<NetworkHost>.Instance.UploadAllUserData( false );
				}
			}
            else if (haveCash)
			{
				GameDebug.Log( "You cost " + cost + " for the skin" );
                if (cost > 0)
                {
                    UserStatusManager.Instance.SetSkinUses(UserStatusManager.Instance.GetSkinUses() + 1);
                    Singleton<NetworkHost>.Instance.UploadAllUserData(false);
					Singleton<BIUtility>.Instance.PurchaseCharacter( cost, ally.Id );
                }
			}
			GameLevelManager.Instance.PetPrefeb = null;
			CitrusEventManager.instance.Raise( new ResourceUpdateEvent() );
		}

		// Cost
		if( !haveCostLife )
		{
			haveCostLife = true;
			if( UserStatusManager.Instance.HaveUnlimitedStamina() )
			{
				GameDebug.Log( "Great! You have unlimited lives." );
			}
			else
			{
				GameDebug.Log( "Going to cost life" );

				int cost = GameValueManager.Instance.GetValue( (int)GameValueManager.ValueID.LevelStaminaCost ).Value;

				// When the lives are at their cap, the stamina tick timer is restarted before the
				// removal.
				if( UserItemManager.Instance.GetCount( UserItemManager.staminaId ) == GameValueManager.Instance.GetValue( (int)GameValueManager.ValueID.StaminaLimit ).Value )
				{
					UserStatusManager.Instance.ResetTicks( UserStatus.StatusType.StaminaTicksUTC );
				}

				UserItemManager.Instance.TryRemoveItem( UserItemManager.staminaId, cost );
			}
		}

		// Update MRU Character
		bool ownsCharacter = GameSkillManager.Instance.AllyAvailable( allyId );
		// Owned characters are recorded directly. Others spend one coupon, and the last-used
		// record falls back to the last owned character when none remain.
		if( ownsCharacter )
		{
			UserStatusManager.Instance.SetLastUsedOwnedCharId( allyId );
		}
		else
		{
            // Remove Coupon and Set MRU
			UserItemManager.Instance.TryRemoveItem( ally.CouponId, 1 );
			if( UserItemManager.Instance.GetCount( ally.CouponId ) <= 0 )
			{
				UserStatusManager.Instance.SetLastUsedCharId( UserStatusManager.Instance.GetLastUsedOwnedCharId() );
			}
		}
    }
    #endregion Character

    /// <summary>
    /// Plays one clip per call, moving one step up SFXCombo each time. The index restarts at 0 when
    /// the given level is below the current index. Calls within ComboLevelThreashold seconds of the
    /// last sound neither play nor advance. For example, levels 1, 2, 3 play clips 0, 1, 2, and a
    /// later level 1 plays clip 0 again.
    /// </summary>
    public void PlayComboSFX( int level )
    {
        if (level < mCurrentComboLevel)
            mCurrentComboLevel = 0;

		float now = Time.time;
		if( now - mComboLevelCD > ComboLevelThreashold )
		{
			mComboLevelCD = now;
	        Singleton<GameSoundManager>.Instance.Play(mCurrentComboLevel <= SFXCombo.Length - 1 ? SFXCombo[mCurrentComboLevel] : SFXCombo[SFXCombo.Length - 1], 0.1f, true, GameSoundManager.SFXPriority.Kickable, GameSoundManager.SFXSourceType.Basic);
	        mCurrentComboLevel++;
		}
    }

	public void OnPlayerClick( PuzzleNodeInstance node )
	{ }

	/// <summary>
	/// A finished generator counts toward the EggHouse target.
	/// </summary>
	public void OnGeneratingLifeFinished()
	{
		AddCounter( TargetType.EggHouse, 1 );
	}

	/// <summary>
	/// Each Pre method lets Level check for a win before the item leaves the board. The matching On
	/// method then adds the counter when the item actually arrives.
	/// </summary>
	public void PreNodeDropOut( PuzzleNodeInstance node )
	{
		Level.TryWin( GetTargetType( node ), 1 );
	}

	public void OnNodeDropOut( PuzzleNodeInstance node )
	{
		AddCounter( GetTargetType( node ), 1 );
	}

	/// <summary>
	/// Dirt, fence and jam tiles use the same two-step pattern with fixed target types.
	/// </summary>
	public void PreDirtyDropOut()
	{
		Level.TryWin( TargetType.Dirty, 1 );
	}

	public void OnDirtyPopped( PuzzleBlockInstance block )
	{
		AddCounter( TargetType.Dirty, 1 );
	}

	public void PreFenceDropOut()
	{
		Level.TryWin( TargetType.Ice, 1 );
	}

	public void OnFencePopped()
	{
		AddCounter( TargetType.Ice, 1 );
	}

	public void PreJamDropOut()
	{
		Level.TryWin( TargetType.Jam, 1 );
	}

	public void OnJamPopped()
	{
		AddCounter( TargetType.Jam, 1 );
	}

	public void TryAddTargetCounter( PuzzleNodeInstance node, int count )
	{
		Level.AddGeneratedTargetCounter( GetTargetType( node ), count );
	}

	/// <summary>
	/// Adds the group's score before handing the group to the scene.
	/// </summary>
	public void OnNodeListPopped( PuzzleBlockInstance block, PuzzlePopGroup group )
	{
		ShowPopGroupScore( group );
		Instance.GetScene().OnNodeListPoped( group );
	}

	/// <summary>
	/// Gives the world position of the target's counter icon only while that target still needs
	/// items. Otherwise it returns false and pos stays at zero.
	/// </summary>
	public bool GetTargetPosition( PuzzleNodeInstance node, out Vector3 pos )
	{
		pos = Vector3.zero;
		int targetIdx = Level.GetTargetIdx( GetTargetType( node ) );
		if( targetIdx >= 0 && Level.GetTargetCounter( targetIdx ) > 0 )
		{
			pos = PuzzleCounterRoot.GetChild( targetIdx ).GetChild( 0 ).position;
			return true;
		}
		return false;
	}

	public bool GetLockPosition( out Vector3 pos )
	{
		pos = Vector3.zero;
		int targetIdx = Level.GetTargetIdx( TargetType.Ice );
		if( targetIdx >= 0 && Level.GetTargetCounter( targetIdx ) > 0 )
		{
			pos = PuzzleCounterRoot.GetChild( targetIdx ).GetChild( 0 ).position;
			return true;
		}
		return false;
	}

	public bool GetJamPosition( out Vector3 pos )
	{
		pos = Vector3.zero;
		int targetIdx = Level.GetTargetIdx( TargetType.Jam );
		if( targetIdx >= 0 && Level.GetTargetCounter( targetIdx ) > 0 )
		{
			pos = PuzzleCounterRoot.GetChild( targetIdx ).GetChild( 0 ).position;
			return true;
		}
		return false;
	}

	/// <summary>
	/// Unlike the other position methods, this returns the counter position even when the dirt
	/// target's counter is zero.
	/// </summary>
	public bool GetDirtyTargetPosition( out Vector3 pos )
	{
		pos = Vector3.zero;
		int targetIdx = Level.GetTargetIdx( TargetType.Dirty );
		if( targetIdx >= 0 )
		{
			pos = PuzzleCounterRoot.GetChild( targetIdx ).GetChild( 0 ).position;
			return true;
		}
		return false;
	}

	/// <summary>
	/// The node is moved to the effect layer, keeping its world position, and jumps to the target
	/// over FlyingTime + delay × FlyingStepTime. delay counts steps, not seconds: with defaults and
	/// delay 4, the flight takes 0.8 s. Its scale shrinks to 0.8 over the last 30 %. The flying
	/// count rises here and drops on completion, before the hit sound and onComplete.
	/// </summary>
	public void FlyToTarget( Vector3 target, Transform host, Callback onComplete, float delay = 0f )
	{
		target.z = 0f;
		host.SetParent( Instance.GetPopEffLayer(), true );
		float total = FlyingTime + delay * FlyingStepTime;
		UnityTimer.Start( this, 0.7f * total, () => { host.DOScale( 0.8f, 0.3f * total ); } );

		++mFlyingTargetingNode;
		host.DOJump( target, -2f, 1, total ).OnComplete( () =>
		{
			--mFlyingTargetingNode;
			Singleton<GameSoundManager>.Instance.Play( this.SFXHitCounterTarget, 0.1f, true, GameSoundManager.SFXPriority.Kickable, GameSoundManager.SFXSourceType.Basic );
			onComplete();
		} );
	}

	/// <summary>
	/// Combo nodes map to AutoUniversal before colour is checked. Colourless balloons map to Egg
	/// and coloured ones to ColorBalloon. Types with no target, and normal nodes with no colour,
	/// give None.
	/// </summary>
	public TargetType GetTargetType( PuzzleNodeInstance node )
	{
		switch( node.Type )
		{
		case PuzzleNodeInstance.NodeType.Normal:
			if( node.IsComboNode() )
				return TargetType.AutoUniversal;
			switch( node.Value )
			{
			case PuzzleNodeInstance.NodeValue.Blue:		return TargetType.Blue;
			case PuzzleNodeInstance.NodeValue.Green:	return TargetType.Green;
			case PuzzleNodeInstance.NodeValue.Yellow:	return TargetType.Yellow;
			case PuzzleNodeInstance.NodeValue.Red:		return TargetType.Red;
			case PuzzleNodeInstance.NodeValue.Purple:	return TargetType.Purple;
			case PuzzleNodeInstance.NodeValue.Orange:	return TargetType.Orange;
			default: break;
			}
			break;
		case PuzzleNodeInstance.NodeType.DropCollect:		return TargetType.Spice;
		case PuzzleNodeInstance.NodeType.LockedNormal:		return TargetType.Ice;
		case PuzzleNodeInstance.NodeType.LockedNone:		return TargetType.Cake;
		case PuzzleNodeInstance.NodeType.LockedExpanding:	return TargetType.Chocolate;
		case PuzzleNodeInstance.NodeType.LockedColored:		return TargetType.ColoredCake;
		case PuzzleNodeInstance.NodeType.PropBlocker:		return TargetType.PropBlocker;
		case PuzzleNodeInstance.NodeType.PopToCombo:		return TargetType.WrappedCombo;
		case PuzzleNodeInstance.NodeType.PopByNeighbour:
			if( node.Value == PuzzleNodeInstance.NodeValue.None )
				return TargetType.Egg;
			return TargetType.ColorBalloon;
		case PuzzleNodeInstance.NodeType.PoppenByItem:		return TargetType.Pig;
		case PuzzleNodeInstance.NodeType.Calabash:			return TargetType.Calabash;
		case PuzzleNodeInstance.NodeType.Mole:				return TargetType.Mole;
		case PuzzleNodeInstance.NodeType.Elephant:			return TargetType.Elephant;
		case PuzzleNodeInstance.NodeType.Plant:				return TargetType.Plant;
		case PuzzleNodeInstance.NodeType.MagicBall:			return TargetType.MagicBall;
		case PuzzleNodeInstance.NodeType.NodeGenerator:		return TargetType.EggHouse;
		}
		return TargetType.None;
	}

	public void OnSceneUpdate( PuzzleSceneUpdatePass pass )
	{ }

	public void AddCounter( TargetType type, int count )
	{
		Level.AddCounter( type, count );
	}

	/// <summary>
	/// Only Running moves to Ending. Calls in other states, such as Picking, are ignored.
	/// </summary>
	public void EndGame()
	{
		if( Instance.State == GameState.Running )
		{
			Instance.State = GameState.Ending;
		}
	}

	/// <summary>
	/// Darkens the chosen image to half alpha over 0.5 s and routes taps to the picker.
	/// </summary>
	public void StartPicking( ScreenPicker picker )
	{
		TweenDarkBG( 0.5f, 0.5f, picker.DarkOnPanOrNode() );
		mScreenPicker = picker;
		Instance.State = GameState.Picking;
	}

	/// <summary>
	/// Fades with zero duration, so the darkening image is hidden at once through TweenDarkBG's
	/// completion check. State returns to Running whatever it was before picking.
	/// </summary>
	public void EndPicking( ScreenPicker picker )
	{
		TweenDarkBG( 0f, 0f, picker.DarkOnPanOrNode() );
		mScreenPicker = null;
		Instance.State = GameState.Running;
	}

	public bool IsPicking()
	{
		return Instance.State == GameState.Picking;
	}

	/// <summary>
	/// Locking fails IsGameRunning and has no Update branch, so clicks are refused until UnLockGame
	/// restores the given state.
	/// </summary>
	public void LockGame()
	{
		Instance.State = GameState.Locking;
	}

	public void UnLockGame( GameState state )
	{
		Instance.State = state;
	}

	/// <summary>
	/// countDict is shared across one group. The first node of a target type seeds it with that
	/// target's remaining count, clamped at 0, and each node scores only while some remain. For
	/// example, with 2 reds remaining, a group of 5 reds scores the first 2 and not the other 3.
	/// </summary>
	private int GetObjectScore( PuzzleNodeInstance node, Dictionary<TargetType, int> countDict )
	{
		TargetType type = GetTargetType( node );
		if( Level.CheckIsTargetType( type ) )
		{
			if( !countDict.ContainsKey( type ) )
			{
				int counter = Level.GetTargetCounter( type );
				countDict.Add( type, counter <= 0 ? 0 : counter );
			}
			if( countDict[type] > 0 )
			{
				countDict[type] = countDict[type] - 1;
				return GameValueManager.Instance.ObjectScore( type );
			}
		}
		return 0;
	}

	/// <summary>
	/// A group scoring zero shows nothing. Otherwise the score is added and a popup appears half a
	/// block above the group's trigger block.
	/// </summary>
	public void ShowPopGroupScore( PuzzlePopGroup popGroup )
	{
		int score = popGroup.GetPopScore();
		if( score == 0 )
			return;

		Level.AddScore( score );
		Transform blockTrans = popGroup.TriggerBlock.SceneBlock.transform;
		Instance.ShowAddScore( score, blockTrans.parent.TransformPoint( blockTrans.localPosition + new Vector3( 0f, Instance.GetBlockSize().y * 0.5f, 0f ) ) );
	}

	public void ShowAddScore( int addScore, Vector3 position )
	{
		// PopupScore must be a pool name, because the result is used without a null check.
		GameObject popupObj = LoadObject( "PopupScore" );
		PuzzlePopupText popupText = popupObj.GetComponent<PuzzlePopupText>();
		popupText.ShowPopupText( addScore.ToString(), position, GetPopTxtLayer(), PuzzlePopupText.PopupType.PT_Score );
	}

	public void AddMoveStep( int step )
	{
		Level.AddLimitCounter( LimitType.Move, step );
	}
	
	// Level Items
    List<KeyValuePair<GameDataItem, int>> GainAllReward()
	{
		return GainLevelReward(3);
	}

    List<KeyValuePair<GameDataItem, int>> GainLevelReward()
    {
        return GainLevelReward(Level.GetStarsNum());
    }

    /// <summary>
    /// Walks star tiers from starsNum down to 1 and adds a tier's rewards only when that tier is
    /// above the saved star count. For example, saved 1 and earned 3 give the tier 3 and tier 2
    /// rewards. When no tier is new, as with saved 3 and earned 3, the repeat reward is given.
    /// Items are credited to the inventory here and also returned for display. Values above 3
    /// simply skip to tier 3.
    /// </summary>
    List<KeyValuePair<GameDataItem, int>> GainLevelReward(int starsNum)
    {
        var levelData = GetCurrentLevelData();
		const int kMaxStar = 3;
        var gainItemDic = new Dictionary<int, int>();
		int oldStarNum = UserDataManager.Instance.LevelDataSave.GetLevelStarNum( levelData.LevelId );

		for( ; starsNum > 0; --starsNum )
		{
			switch(starsNum)
			{
			case kMaxStar:
				if( starsNum > oldStarNum )
					BatchAddItem(levelData.MLevelData.star3Reward, levelData.MLevelData.star3Count, gainItemDic);
				break;
			case kMaxStar - 1: 
				if( starsNum > oldStarNum )
					BatchAddItem(levelData.MLevelData.star2Reward, levelData.MLevelData.star2Count, gainItemDic);
				break;
			case kMaxStar - 2: 
				if( starsNum > oldStarNum )
					BatchAddItem(levelData.MLevelData.star1Reward, levelData.MLevelData.star1Count, gainItemDic);
				break;
			}
		}

		if( gainItemDic.Count <= 0 )
		{
            BatchAddItem(levelData.MLevelData.repeatReward, levelData.MLevelData.repeatCount, gainItemDic);
		}

        var gainItemPairList = new List<KeyValuePair<GameDataItem, int>>(gainItemDic.Count);
        foreach (KeyValuePair<int, int> pair in gainItemDic)
        {
            GameDataItem gameDataItem = GameItemManager.Instance.GetItem(pair.Key);
            KeyValuePair<GameDataItem, int> itemPair = new KeyValuePair<GameDataItem, int>(gameDataItem, pair.Value);
            gainItemPairList.Add(itemPair);
            UserItemManager.Instance.AddItem(pair.Key, pair.Value);
        }
        return gainItemPairList;
    }

    /// <summary>
    /// counts must have at least as many entries as ids, because it is indexed in step with them.
    /// </summary>
    void BatchAddItem(List<int> ids, List<int> counts, Dictionary<int, int> gainItemDic)
    {
        int len = ids.Count;
        for (int i = 0; i < len; i++)
        {
            AddItem(ids[i], counts[i], gainItemDic);
        }
    }

    /// <summary>
    /// Counts of 0 or less are skipped. Repeated ids are summed, keyed by the looked-up item's Id.
    /// </summary>
    void AddItem(int id, int count, Dictionary<int, int> gainItemDic)
    {
        if (count > 0)
        {
            GameDataItem gameDataItem = GameItemManager.Instance.GetItem(id);
            if (id > 1000 && UserItemManager.Instance.HasAllAllyPieces(gameDataItem.Value))
            {
            }
            if (gainItemDic.ContainsKey(gameDataItem.Id))
            {
                gainItemDic[gameDataItem.Id] = gainItemDic[gameDataItem.Id] + count;
            }
            else
            {
                gainItemDic.Add(gameDataItem.Id, count);
            }
        }
    }

	// Friend Related
	public void ShowFriendView()
	{
        // Hides the hub's bottom bar while the friend view is open; PostCloseFriendView shows it
        // again and also runs at each StartGame.
        puzzleHub.ShowBottomView(false);
    }

	public void PostCloseFriendView()
	{
        puzzleHub.ShowBottomView(true);
    }

	public void ShowPauseView( bool isShow = true)
	{
        // Pausing is allowed only when a click would be accepted.
        if(!CanPlayerClick())
            return;

		pauselView.Show();
		GameTutorialMain.Instance.CheckIsTutorialBtn( GameTutorialMain.ButtonFunctionType.NEXT );
	}

	public void ShowShareWithId( int id )
	{
		shareView.SetUpInformation( id );
		shareView.Show();
	}

	public void ShowPassFriendShareView( int id )
	{
		passFriendShareView.SetUpDefeatFriendInformation( id );
		passFriendShareView.Show();
	}

	public void SetMusic( bool b )
	{
	}

	public void SetSound( bool b )
	{
	}

	public bool HasFlyingNode()
	{
		return mFlyingTargetingNode != 0;
	}

	public void OnPetSkillCasting( float x = 0, float y = 0 )
	{
        PetInstance.DoCast(x,y);
	}

	public void TouchPet()
	{
		if( Instance.CanPlayerClick() )
		{
			PetInstance.TouchPet();
		}
    }

	/// <summary>
	/// Cell size of the board's grid layout, used to place popups half a block above a block.
	/// </summary>
	public Vector2 GetBlockSize( int scene = 0 )
	{
		return GetScene( scene ).GameScene.BlockGrids.cellSize;
	}

	/// <summary>
	/// Highlighted nodes are left where they are. Others move under the mask child for their
	/// block's row; SetParent with one argument keeps the world position.
	/// </summary>
	public void SetRow( GamePuzzleNode node )
	{
		if( IsHilited( node.gameObject ) )
			return;
		
		Transform newParent = NodeMask.transform.GetChild( node.NodeInstance.StayingBlock.Coord.y );
		if( node.transform.parent == newParent )
			return;

		if( node.transform.parent != newParent )
		{
			node.transform.SetParent( newParent );
		}
    }

	/// <summary>
	/// Activates the image before any fade above zero. The image is deactivated at the end of the
	/// fade only when the target alpha is exactly 0, so a half-dark state stays visible.
	/// </summary>
	public void TweenDarkBG( float targetAlpha, float duration = 0.5f, bool panOrNode = true )
	{
        Image darker = panOrNode ? BGDarkerPan : BGDarker;
		if ( targetAlpha > 0 )
        {
			darker.gameObject.SetActive( true );
		}

		var color = darker.color;
		color.a = targetAlpha;
		darker.DOColor( color, duration ).OnComplete( () =>
		{
			if( targetAlpha.Equals( 0f ) )
			{
				darker.gameObject.SetActive( false );
			}
		} );
    }

    public void PetEntry()
    {
		PetInstance.DoEntry();
    }

	public void PlayWinSound( )
	{
		Singleton<GameSoundManager>.Instance.Play( this.SFXWin, 0.1f, true, GameSoundManager.SFXPriority.Kickable, GameSoundManager.SFXSourceType.Basic );
	}

	public void PlayLoseSound()
	{
		Singleton<GameSoundManager>.Instance.Play( this.SFXLose, 0.1f, true, GameSoundManager.SFXPriority.Kickable, GameSoundManager.SFXSourceType.Basic );
	}

	public void PlayBeltSFX()
	{
		Singleton<GameSoundManager>.Instance.Play( this.BeltSFX, 0.1f, true, GameSoundManager.SFXPriority.Kickable, GameSoundManager.SFXSourceType.Basic );
	}

	public override bool HaveMessage()
	{
		return _commonPopupView != null && PoolBoss.IsActive( _commonPopupView );
	}

    /// <summary>
    /// Creates one effect layer per key under TopLayer's first child on first request, then returns
    /// the cached layer.
    /// </summary>
    public Transform GetPopEffLayer( string key = "default" )
    {
        if( mEffRoots.ContainsKey( key ) )
        {
            return mEffRoots[ key ];
        }

        GameObject layer = new GameObject( key );
        layer.transform.SetParent( TopLayer.GetChild( 0 ), false );
        mEffRoots.Add( key, layer.transform );
        return layer.transform;
    }

	/// <summary>
	/// TopLayer must have at least two children; the second holds score popups.
	/// </summary>
	public Transform GetPopTxtLayer()
	{
		return TopLayer.GetChild( 1 );
	}

    /// <summary>
    /// Shows the chest and waits until it is deactivated before filling the skin collection for the
    /// pet.
    /// </summary>
    public IEnumerator CollectSkin( int petId )
    {
		ShowChestView();
		while( ChestView.activeSelf ) yield return null;

        SkinCollectionView.GetComponent<UISkinCollectionView>().UpdateInformation(petId);
    }

    /// <summary>
    /// Plays the first shuffle sound now. After ShuffleDitherDelay it plays the second sound and
    /// shakes the pan. The shuffle indicator shows for 2 s.
    /// </summary>
    public void ShowShuffle()
    {
		Singleton<GameSoundManager>.Instance.Play( SFXShowShuffle, 0.1f, true, GameSoundManager.SFXPriority.Kickable, GameSoundManager.SFXSourceType.Basic );
		UnityTimer.Start( this, ShuffleDitherDelay, () =>
        {
			Singleton<GameSoundManager>.Instance.Play( SFXDoShuffle, 0.1f, true, GameSoundManager.SFXPriority.Kickable, GameSoundManager.SFXSourceType.Basic );
			DitherPan();
        });

        ShuffleIndicate.SetActive(true);
        UnityTimer.Start(this, 2f, () => ShuffleIndicate.SetActive(false));
    }

	/// <summary>
	/// Landings closer together than LandingThreashold share one sound; with 0.1, a landing 0.05 s
	/// after the last sound is silent.
	/// </summary>
	public void PlayLandSFX()
	{
		if( mLandingSFXCD > LandingThreashold )
		{
			Singleton<GameSoundManager>.Instance.Play( this.SFXLanding, 0.1f, true, GameSoundManager.SFXPriority.Kickable, GameSoundManager.SFXSourceType.Basic );
			mLandingSFXCD = 0;
		}
	}

	// Chapter1
    private static bool LevelContainMonkey( int levelId )
    {
        // Awake loads the extra character pools from these level thresholds.
        return levelId >= 101;
    }

    private static bool LevelContainElephant( int levelId )
    {
        return levelId >= 41;
    }
    
    [SerializeField]
    private AnimationCurve LastBonusCurve;

    [SerializeField]
    private GameObject LastBonusObj;
    
    /// <summary>
    /// Frame-time accumulators for the last-bonus spawn interval and the item launch interval.
    /// </summary>
    protected float mLastBounsSPCounter = 0f;
    protected float mLastBonusLaunchingCounter = 0f;

    [SerializeField]
	private GameObject ShuffleIndicate;

    [SerializeField]
    private GameObject RainbowGift;

	[SerializeField]
	private AudioClip SFXShowShuffle;

	[SerializeField]
	private AudioClip SFXDoShuffle;

    public UIPuzzlePallete UIPallete;

    /// <summary>
    /// Seconds since the last landing sound, grown in Update and reset by PlayLandSFX.
    /// </summary>
    private float mLandingSFXCD = 0f;
}
