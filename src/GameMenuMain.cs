using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using CitrusFramework;
using Facebook.Unity;

/// <summary>
/// The map scene's main: builds the worlds, keeps the player's icon on the last cleared level,
/// gates worlds by GameLevelManager's unlock rules and shows the map's popups, as GameMain does in
/// the puzzle scene.
/// </summary>
public class GameMenuMain : UnitySceneWithCommonPopups
{
    //! Blocks taps on the map (levels, rewards, tabs) while the icon moves
    [HideInInspector]
    public bool bLockScreen = false;

    //! Covers the screen while the map reloads
    public Transform FaderRoot;

    public UILottory LottoryView;                           // claw machine screen
    public UIMapHud mapHud;                                 // resource bar above the map
    public UILoadLevelView LoadLevelView;                   // panel before a level starts
    public UISyncView SyncView;                             // cloud save against device save

    //! Map worlds, indexed by world number (0 is the tutorial world)
    public List<UIMapWorld> Worlds = new List<UIMapWorld>();
    //! The scrolled map and the view it scrolls in
    public RectTransform MapContent;
    public RectTransform MapViewport;
    //! The player's icon
    public UIMapSelfCell SelfCell;
    public float IconMoveDuration = 1f;

    //! Height of a level cell on the map
    public float WorldCellLength = 100f;

    //! Level tops: 0 cleared, 1 open, 2 locked
    public List<Sprite> LevelSprites = new List<Sprite>();
    //! Star rows for 1, 2 and 3 stars
    public List<Sprite> StarSprites = new List<Sprite>();

    private GameObject _chestView;
    private GameObject _confirmationView;
    private GameObject _diamondView;
    private GameObject _goldView;
    private GameObject _friendHelpView;
    private GameObject _restoreLifeView;
    private GameObject _commonPopupView;
    private GameObject _blockInputView;
    private GameObject _lottoryPreviewView;
    private GameObject _skinCollectionView;
    private GameObject _mapRewardView;
    private GameObject _feedbackView;

    private bool mIconMoving = false;
    private bool mProcessingWindows = false;
    private bool mMapRewardOpen = false;
    private bool mMapRewardCollect = false;
    private int mMapRewardLevel = -1;

    private static GameMenuMain mSelf;
    public static GameMenuMain Instance
    {
        get
        {
            if (mSelf == null)
            {
                mSelf = GameObject.FindObjectOfType<GameMenuMain>();
            }
            return mSelf;
        }
    }

    /// <summary>
    /// Pooled popups are spawned again once despawned; the others are loaded once and reused.
    /// </summary>
    GameObject ChestView            { get { if (_chestView == null) { var go = GameAssetManager.LoadGameObject("UI/Menu/Chest_Getpet", false); _chestView = go; TransformUtility.SetParent(go.transform, GetHighlightLayer(), false); _chestView.transform.localScale = Vector3.one * 0.6f; } return _chestView; } }
    GameObject ConfirmationView     { get { if (_confirmationView == null || !PoolBoss.IsActive(_confirmationView)) { var go = PoolManager.Spawn("ConfirmationView", Vector3.zero, Quaternion.identity).gameObject; _confirmationView = go; TransformUtility.SetParent(go.transform, GetHighlightLayer(), false); } return _confirmationView; } }
    GameObject DiamondView          { get { if (_diamondView == null || !PoolBoss.IsActive(_diamondView)) { var go = PoolManager.Spawn("DiamondView", Vector3.zero, Quaternion.identity).gameObject; _diamondView = go; TransformUtility.SetParent(go.transform, GetHighlightLayer(), false); } return _diamondView; } }
    GameObject GoldView             { get { if (_goldView == null || !PoolBoss.IsActive(_goldView)) { var go = PoolManager.Spawn("GoldView", Vector3.zero, Quaternion.identity).gameObject; _goldView = go; TransformUtility.SetParent(go.transform, GetHighlightLayer(), false); } return _goldView; } }
    GameObject FriendHelpView       { get { if (_friendHelpView == null || !PoolBoss.IsActive(_friendHelpView)) { var go = PoolManager.Spawn("FriendHelpView", Vector3.zero, Quaternion.identity).gameObject; _friendHelpView = go; TransformUtility.SetParent(go.transform, GetHighlightLayer(), false); } return _friendHelpView; } }
    GameObject RestoreLifeView      { get { if (_restoreLifeView == null || !PoolBoss.IsActive(_restoreLifeView)) { var go = PoolManager.Spawn("RestoreLifeView", Vector3.zero, Quaternion.identity).gameObject; _restoreLifeView = go; TransformUtility.SetParent(go.transform, GetHighlightLayer(), false); } return _restoreLifeView; } }
    GameObject CommonPopupView      { get { if (_commonPopupView == null || !PoolBoss.IsActive(_commonPopupView)) { var go = PoolManager.Spawn("CommonPopUpView", Vector3.zero, Quaternion.identity).gameObject; _commonPopupView = go; TransformUtility.SetParent(go.transform, GetHighlightLayer(), false); } return _commonPopupView; } }
    GameObject BlockInputView       { get { if (_blockInputView == null) { var go = GameAssetManager.LoadGameObject("UI/Menu/BlockInputShield", false); _blockInputView = go; TransformUtility.SetParent(go.transform, GetHighlightLayer(), false); } return _blockInputView; } }
    GameObject LottoryPreviewView   { get { if (_lottoryPreviewView == null) { var go = GameAssetManager.LoadGameObject("UI/Menu/LottoryPreviewView", false); _lottoryPreviewView = go; TransformUtility.SetParent(go.transform, GetHighlightLayer(), false); } return _lottoryPreviewView; } }
    GameObject SkinCollectionView   { get { if (_skinCollectionView == null) { var go = GameAssetManager.LoadGameObject("UI/Menu/SkinCollectionView", false); _skinCollectionView = go; TransformUtility.SetParent(go.transform, GetHighlightLayer(), false); } return _skinCollectionView; } }
    GameObject MapRewardView        { get { if (_mapRewardView == null) { var go = GameAssetManager.LoadGameObject("UI/Menu/MapRewardView", false); _mapRewardView = go; TransformUtility.SetParent(go.transform, GetHighlightLayer(), false); } return _mapRewardView; } }
    GameObject FeedbackView         { get { if (_feedbackView == null) { var go = GameAssetManager.LoadGameObject("UI/Menu/FeedbackView", false); _feedbackView = go; TransformUtility.SetParent(go.transform, GetHighlightLayer(), false); } return _feedbackView; } }

    #region Scene
    protected override void Awake()
    {
        base.Awake();
        mSelf = this;
        CurrentSceneType = SceneType.GameMainMenu;

        foreach (var pool in Pools)
        {
            PoolManager.Init(pool);
        }
    }

    void Start()
    {
        int cleared = UserStatusManager.Instance.GetClearedLevel();

        // The unlocked world follows the cleared level; at a planet's end the next planet stays
        // locked until it is unlocked as a whole.
        int unlock = UserStatusManager.Instance.GetUnlockWorld();
        int resetUnlock = GameLevelManager.Instance.ResetUnlockWorld(cleared, unlock);
        if (resetUnlock != unlock)
            UserStatusManager.Instance.SetUnlockWorld(resetUnlock);

        CitrusEventManager.instance.Raise(new InitUIMapWorldEvent());

        // After a new clear the icon starts on the level before and moves in the window queue.
        int iconLevel = GameLevelManager.Instance.GoToNextLevel ? cleared - 1 : cleared;
        PlaceIcon(iconLevel);
        JumpToLevel(ClampLevel(iconLevel) - 1);

        if (BGMClip != null)
            Singleton<GameSoundManager>.Instance.PlayBGM(BGMClip);

        // A cloud save that differs from the device's asks which one to keep.
        if (SyncView != null && Singleton<NetworkHost>.Instance.HaveRemoteData())
        {
            SyncView.UpdateInformation();
            SyncView.Show();
        }

        StartCoroutine(crProcessWindowPostClose(true));
    }

    void OnEnable()
    {
        CitrusEventManager.instance.AddListener<ShowMessageEvent>(OnShowMessageEvent, false);
        CitrusEventManager.instance.AddListener<ShowRewardEvent>(OnShowRewardEvent, false);
        CitrusEventManager.instance.AddListener<ShowAskForStaminaEvent>(OnShowAskForStaminaEvent, false);
        CitrusEventManager.instance.AddListener<ShowNoStaminaEvent>(OnShowNoStaminaEvent, false);
        CitrusEventManager.instance.AddListener<ShowSendStaminaEvent>(OnShowSendStaminaEvent, false);
        CitrusEventManager.instance.AddListener<ShowDiamondEvent>(OnShowDiamondEvent, false);
        CitrusEventManager.instance.AddListener<ShowGoldEvent>(OnShowGoldEvent, false);
        CitrusEventManager.instance.AddListener<BlockUserInput>(OnBlockUserInput, false);
        CitrusEventManager.instance.AddListener<ShowConfirmationEvent>(OnShowConfirmationEvent, false);
        CitrusEventManager.instance.AddListener<PurchaseUnlockEvent>(OnPurchaseUnlockEvent, false);
        CitrusEventManager.instance.AddListener<MapRewardCollectEvent>(OnMapRewardCollectEvent, false);
    }

    void OnDisable()
    {
        CitrusEventManager.instance.RemoveListener<ShowMessageEvent>(OnShowMessageEvent);
        CitrusEventManager.instance.RemoveListener<ShowRewardEvent>(OnShowRewardEvent);
        CitrusEventManager.instance.RemoveListener<ShowAskForStaminaEvent>(OnShowAskForStaminaEvent);
        CitrusEventManager.instance.RemoveListener<ShowNoStaminaEvent>(OnShowNoStaminaEvent);
        CitrusEventManager.instance.RemoveListener<ShowSendStaminaEvent>(OnShowSendStaminaEvent);
        CitrusEventManager.instance.RemoveListener<ShowDiamondEvent>(OnShowDiamondEvent);
        CitrusEventManager.instance.RemoveListener<ShowGoldEvent>(OnShowGoldEvent);
        CitrusEventManager.instance.RemoveListener<BlockUserInput>(OnBlockUserInput);
        CitrusEventManager.instance.RemoveListener<ShowConfirmationEvent>(OnShowConfirmationEvent);
        CitrusEventManager.instance.RemoveListener<PurchaseUnlockEvent>(OnPurchaseUnlockEvent);
        CitrusEventManager.instance.RemoveListener<MapRewardCollectEvent>(OnMapRewardCollectEvent);
    }

    /// <summary>
    /// The map's window queue, run on entering the map and after a window closes: the icon's move
    /// to a newly cleared level, that level's map reward, then the next level's panel (after a new
    /// clear on entering, or when forced by a world unlock). One queue runs at a time.
    /// </summary>
    public IEnumerator crProcessWindowPostClose(bool bEnterMap)
    {
        if (mProcessingWindows)
            yield break;
        mProcessingWindows = true;

        // One frame for the closing window to finish, then any open message is waited out.
        yield return null;
        while (HaveMessage() || HaveSkinCollection())
        {
            yield return null;
        }

        int cleared = UserStatusManager.Instance.GetClearedLevel();
        if (GameLevelManager.Instance.GoToNextLevel && !mIconMoving)
        {
            MoveIconToLevel(cleared);
        }
        while (mIconMoving)
        {
            yield return null;
        }

        if (HaveMapRewardToCollect(cleared))
        {
            ShowMapRewardView(cleared, true);
            while (mMapRewardOpen)
            {
                yield return null;
            }
        }

        bool showNext = (bEnterMap && GameLevelManager.Instance.ShowPopup) || GameLevelManager.Instance.ForcePopup;
        GameLevelManager.Instance.ShowPopup = false;
        GameLevelManager.Instance.ForcePopup = false;
        if (showNext && !NeedUnlockEnteringMap(cleared))
        {
            GameLevel next = FindGameLevel(cleared + 1);
            if (next != null)
                ShowLoadLevelView(next);
        }

        mProcessingWindows = false;
    }
    #endregion

    #region Map
    /// <summary>
    /// True when the level after the cleared one lies in a world not unlocked yet: worlds up to the
    /// unlocked world + 2 are open (GameLevelManager.ResetUnlockWorld).
    /// </summary>
    public bool NeedUnlockEnteringMap(int clearedLevel)
    {
        if (clearedLevel >= GameLevelManager.Instance.GetLevelCount())
            return false;
        // The cleared level is also the zero-based index of the next one.
        int nextWorld = GameLevelManager.Instance.ChangeLevelToWorld(clearedLevel);
        return nextWorld > UserStatusManager.Instance.GetUnlockWorld() + 2;
    }

    public Sprite GetLevelSprite(int levelId)
    {
        int cleared = UserStatusManager.Instance.GetClearedLevel();
        int index = 2;
        if (levelId <= cleared)
            index = 0;
        else if (levelId == cleared + 1 && !GameLevelManager.Instance.GoToNextLevel && !NeedUnlockEnteringMap(cleared))
            index = 1;
        return GetSprite(LevelSprites, index);
    }

    public Sprite GetlevelStarSprite(int stars)
    {
        return GetSprite(StarSprites, stars - 1);
    }

    /// <summary>
    /// Unlocks the planet holding world worldIndex + 2 as a whole (GameLevelManager.NextUnlockWorld)
    /// and spawns the levels of the worlds it opens.
    /// </summary>
    public void UnlockWorld(int worldIndex)
    {
        if (worldIndex + 2 >= GameLevelManager.Instance.GetWorldCount())
            return;

        int oldUnlock = UserStatusManager.Instance.GetUnlockWorld();
        int newUnlock = GameLevelManager.Instance.NextUnlockWorld(worldIndex);
        if (newUnlock <= oldUnlock)
            return;
        UserStatusManager.Instance.SetUnlockWorld(newUnlock);

        // A world shows its levels once its number is at most the unlocked world + 2.
        for (int w = Mathf.Max(0, oldUnlock + 3); w <= newUnlock + 2 && w < Worlds.Count; w++)
        {
            if (Worlds[w] != null)
                Worlds[w].Init();
        }
        foreach (GameLevel level in GetGameLevels())
        {
            level.Refresh(level.Id);
        }
        Singleton<NetworkHost>.Instance.UploadAllUserData(false);
    }

    /// <summary>
    /// Three friends' help unlocks the world at once; otherwise friends are asked through Facebook
    /// (logging in first).
    /// </summary>
    public void ShowUnlockWorldView(int worldIndex)
    {
        if (bLockScreen)
            return;

        List<string> helped = UserSocialManager.Instance.SocialSave.HelpedFriends;
        if (helped.Count >= 3)
        {
            helped.Clear();
            UserSocialManager.Instance.SocialSave.Save();
            CitrusEventManager.instance.Raise(new UnlockMapWorldEvent(worldIndex));
            return;
        }

        if (FB.IsLoggedIn)
            ShowFriendHelpView(UIFriendHelpView.FriendHelpMode.AskForUnlockWorld, worldIndex);
        else
            Singleton<NetworkHost>.Instance.LoginWithFB(FacebookLogInPlace.AskForUnlock, worldIndex);
    }

    /// <summary>
    /// Moves the player's icon to a level (1-based), raising IconMoveStartEvent and then
    /// IconMoveFinishEvent; the map is locked meanwhile and the window queue runs after.
    /// </summary>
    public void MoveIconToLevel(int levelId)
    {
        levelId = ClampLevel(levelId);
        mIconMoving = true;
        bLockScreen = true;

        CitrusEventManager.instance.Raise(new IconMoveStartEvent());
        GameLevelManager.Instance.GoToNextLevel = false;

        Vector3 target;
        if (SelfCell != null && TryGetLevelPosition(levelId, out target))
        {
            SelfCell.transform.DOMove(target, IconMoveDuration).OnComplete(() => OnIconArrived(levelId));
        }
        else
        {
            OnIconArrived(levelId);
        }
    }

    void OnIconArrived(int levelId)
    {
        if (SelfCell != null)
            SelfCell.SetupWithLevel(levelId);
        mIconMoving = false;
        bLockScreen = false;
        CitrusEventManager.instance.Raise(new IconMoveFinishEvent());
        StartCoroutine(crProcessWindowPostClose(false));
    }

    /// <summary>
    /// Scrolls the map so the level with this zero-based index sits at the view's centre.
    /// </summary>
    public void JumpToLevel(int levelIndex)
    {
        Vector3 pos;
        if (MapContent == null || !TryGetLevelPosition(ClampLevel(levelIndex + 1), out pos))
            return;
        Vector3 centre = MapViewport != null ? MapViewport.position : transform.position;
        MapContent.position += new Vector3(0f, centre.y - pos.y, 0f);
    }

    public void TurnOffAllWorld()
    {
        foreach (UIMapWorld world in Worlds)
        {
            if (world != null)
                world.gameObject.SetActive(false);
        }
    }

    void PlaceIcon(int levelId)
    {
        levelId = ClampLevel(levelId);
        Vector3 pos;
        if (SelfCell == null)
            return;
        if (TryGetLevelPosition(levelId, out pos))
            SelfCell.transform.position = pos;
        SelfCell.SetupWithLevel(levelId);
    }

    int ClampLevel(int levelId)
    {
        return Mathf.Clamp(levelId, 1, GameLevelManager.Instance.GetLevelCount());
    }

    /// <summary>
    /// A level's place on the map: world number and index in that world from GameLevelManager.
    /// </summary>
    bool TryGetLevelPosition(int levelId, out Vector3 pos)
    {
        pos = Vector3.zero;
        int index = levelId - 1;
        int world = GameLevelManager.Instance.ChangeLevelToWorld(index);
        if (world < 0 || world >= Worlds.Count || Worlds[world] == null)
            return false;
        int localId = GameLevelManager.Instance.ChangeLevelToSubLevel(index);
        pos = Worlds[world].GetLevelPosition(localId, index < GameLevelManager.Instance.GetTutorLevelCount());
        return true;
    }

    List<GameLevel> GetGameLevels()
    {
        var levels = new List<GameLevel>();
        foreach (UIMapWorld world in Worlds)
        {
            if (world != null)
                levels.AddRange(world.GetComponentsInChildren<GameLevel>());
        }
        return levels;
    }

    GameLevel FindGameLevel(int levelId)
    {
        foreach (GameLevel level in GetGameLevels())
        {
            if (level.Id == levelId)
                return level;
        }
        return null;
    }

    static Sprite GetSprite(List<Sprite> sprites, int index)
    {
        if (sprites == null || sprites.Count == 0)
            return null;
        return sprites[Mathf.Clamp(index, 0, sprites.Count - 1)];
    }

    bool HaveMapRewardToCollect(int levelId)
    {
        return GameMapRewardManager.Instance.MapRewardDic.ContainsKey(levelId)
            && !UserStatusManager.Instance.GetMapReward().Contains(levelId);
    }
    #endregion

    #region Popups
    public void ShowLoadLevelView(GameLevel level)
    {
        if (bLockScreen)
            return;
        UserStatusManager.Instance.SetLastVisitedLevel(level.Id);
        LoadLevelView.gameObject.SetActive(true);
        LoadLevelView.Show(level.Id);
    }

    /// <summary>
    /// The reward view shows the cleared level's reward; with bCollect its close grants it.
    /// </summary>
    public void ShowMapRewardView(int levelId, bool bCollect)
    {
        mMapRewardLevel = levelId;
        mMapRewardCollect = bCollect;
        mMapRewardOpen = true;
        MapRewardView.GetComponent<UIMapReward>().Show();
        // The view shows the cleared level's reward and stays shut when that level has none.
        if (!GameMapRewardManager.Instance.MapRewardDic.ContainsKey(UserStatusManager.Instance.GetClearedLevel()))
        {
            mMapRewardOpen = false;
            mMapRewardCollect = false;
        }
    }

    public void ShowConfirmationView(string info, Callback yesCallback)
    {
        ConfirmationView.GetComponent<UIConfirmation>().SetupInformation(info, yesCallback);
        ConfirmationView.GetComponent<UIConfirmation>().CommonPopupShow(false);
    }

    public void ShowMessage(string message, string extra = null)
    {
        CommonPopupView.GetComponent<UICommonPopup>().ShowText(message, extra);
    }

    /// <summary>
    /// Opened from the sale banner, whose mask is still up, the view keeps it without fading.
    /// </summary>
    public void ShowDiamondView(bool bOnSale)
    {
        DiamondView.GetComponent<UIDiamondView>().CommonPopupShow(bOnSale);
    }

    public void ShowGoldView()
    {
        GoldView.GetComponent<UIDiamondView>().CommonPopupShow(false);
    }

    public void ShowFeedback()
    {
        FeedbackView.GetComponent<UIFeedback>().Show();
    }

    public void ShowFriendHelpView(UIFriendHelpView.FriendHelpMode mode, int worldIndex = 0)
    {
        UIFriendHelpView uiFriendHelpView = FriendHelpView.GetComponent<UIFriendHelpView>();
        uiFriendHelpView.UpdateWithMode(mode, worldIndex);
        uiFriendHelpView.CommonPopupShow(false);
    }

    public void ShowRestoreLifeView()
    {
        RestoreLifeView.GetComponent<UIRestoreLifeView>().CommonPopupShow(false);
    }

    public override bool HaveMessage()
    {
        return _commonPopupView != null && PoolBoss.IsActive(_commonPopupView);
    }

    public override GameObject ShowChestView()
    {
        ChestView.SetActive(true);
        return ChestView;
    }

    public override bool HaveChestView()
    {
        return _chestView != null && _chestView.activeSelf;
    }

    public override void ShowSkinCollection(int petId)
    {
        SkinCollectionView.GetComponent<UISkinCollectionView>().UpdateInformation(petId);
    }

    public override bool HaveSkinCollection()
    {
        return _skinCollectionView != null && _skinCollectionView.activeInHierarchy;
    }

    public override void ShowRewards(List<int> Items, List<int> Count, int tipIndex = 0)
    {
        CommonPopupView.GetComponent<UICommonPopup>().ShowReward(Items, Count, tipIndex);
    }

    public override void ShowLottoryView(bool bShow)
    {
        CitrusEventManager.instance.Raise(new SceneFader.SceneFaderEvent(SceneFader.SceneFaderEvent.Mode.FadeIn, 1f));

        UnityTimer.Start(this, 0.8f, () =>
            {
                LottoryView.gameObject.SetActive(bShow);
                if (bShow)
                    Singleton<GameSoundManager>.Instance.PlayBGM(Singleton<GameSoundManager>.Instance.lottoryBGM);
                else
                    Singleton<GameSoundManager>.Instance.PlayBGM(this.BGMClip);
            });
    }

    public override void ShowLottoryPreviewView()
    {
        LottoryPreviewView.GetComponent<UILottoryPreview>().Show();
    }

    public override void ShowLottoryReward(GameDataLottory reward)
    {
        CommonPopupView.GetComponent<UICommonPopup>().ShowLottoryReward(reward);
    }
    #endregion

    #region Events
    void OnShowMessageEvent(ShowMessageEvent e)
    {
        ShowMessage(e.message, e.extra);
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

    void OnShowNoStaminaEvent(ShowNoStaminaEvent e)
    {
        ShowRestoreLifeView();
    }

    void OnShowDiamondEvent(ShowDiamondEvent e)
    {
        ShowDiamondView(e.bOnSale);
        Singleton<BIUtility>.Instance.LinkIAP();
    }

    void OnShowGoldEvent(ShowGoldEvent e)
    {
        ShowGoldView();
    }

    void OnShowConfirmationEvent(ShowConfirmationEvent e)
    {
        ShowConfirmationView(e.info, e.yesCallback);
    }

    void OnBlockUserInput(BlockUserInput e)
    {
        BlockInputView.SetActive(e.bBlockInput);
        for (int i = 0; i < BlockInputView.transform.childCount; ++i)
        {
            BlockInputView.transform.GetChild(i).gameObject.SetActive(e.bImage);
        }
    }

    /// <summary>
    /// The bought unlock opens the next locked world; its map world handles UnlockMapWorldEvent.
    /// </summary>
    void OnPurchaseUnlockEvent(PurchaseUnlockEvent e)
    {
        CitrusEventManager.instance.Raise(new UnlockMapWorldEvent(UserStatusManager.Instance.GetUnlockWorld() + 1));
    }

    /// <summary>
    /// Closing the reward view collects it: the level's items are added once and the level is
    /// recorded as collected.
    /// </summary>
    void OnMapRewardCollectEvent(MapRewardCollectEvent e)
    {
        if (mMapRewardCollect && HaveMapRewardToCollect(mMapRewardLevel))
        {
            GameDataMapReward reward = GameMapRewardManager.Instance.MapRewardDic[mMapRewardLevel] as GameDataMapReward;
            for (int i = 0; i < reward.mapReward.Content.Count && i < reward.mapReward.Count.Count; i++)
            {
                UserItemManager.Instance.AddItem(reward.mapReward.Content[i], reward.mapReward.Count[i]);
            }
            UserStatusManager.Instance.AddMapReward(mMapRewardLevel);
            CitrusEventManager.instance.Raise(new ResourceUpdateEvent());
            Singleton<NetworkHost>.Instance.UploadAllUserData(false);
        }
        mMapRewardCollect = false;
        mMapRewardOpen = false;
    }
    #endregion
}
