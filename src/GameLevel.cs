/*
 * Runs one level icon on the map. Refresh binds the icon to a level id, looks up any map reward,
 * and sets the highlight circle, sprite, number, stars and friend avatar. Clicks open the load
 * view only for cleared levels or the next one, and only while the menu screen is not locked. The
 * icon-move events shift the highlight and play a short unlock effect. Update hides all the
 * children while the icon's screen y lies off screen, and the friend marker is redrawn on Refresh
 * and on every RefreshFriendIcon event.
 */
using UnityEngine;
using System.Collections.Generic;
using CitrusFramework;
using UnityEngine.UI;
using DG.Tweening;

public class GameLevel : MonoBehaviourEx {

	/// <summary>
	/// Stays -1 until Refresh assigns a level id.
	/// </summary>
	[HideInInspector]
	public int Id = -1;
    public Transform numberText;
    public Image starsImg;

    public Image TopImg;

	public GameObject RewardAnimPrefab;
	
    public GameObject circleEffect;

    public GameObject unlockEffect;

    private GameDataMapReward rewardData;

    private const float TopGroupHalfHeight = 30;

    public GameObject friendProgress;
    public Image friendImage;

    void Awake()
    {
        // Only the first Button found among the children is wired to OnClick.
        var lButton = GetComponentInChildren<Button>();
        lButton.onClick.AddListener(OnClick);
    }

	public	void OnClick () 
    {
        GameTutorialMain.Instance.CheckIsTutorialBtn(GameTutorialMain.ButtonFunctionType.NEXT);
        // Levels up to one past the last cleared level open; with 12 cleared, ids 1 to 13 open and
        // 14 does nothing.
        if(Id <= UserStatusManager.Instance.GetClearedLevel() + 1 && !GameMenuMain.Instance.bLockScreen)
            GameMenuMain.Instance.ShowLoadLevelView(this);
	}

    void Start()
    {
        // Added in Start and removed in OnDestroy, so it keeps receiving events while the icon is
        // disabled; the other events are tied to OnEnable and OnDisable.
        CitrusEventManager.instance.AddListener<RefreshFriendIcon>(OnRefreshFriendIcon);
    }

    void OnDestroy()
    {
        CitrusEventManager.instance.RemoveListener<RefreshFriendIcon>(OnRefreshFriendIcon);
    }

    void OnRefreshFriendIcon(RefreshFriendIcon e)
    {
        RefreshFriendProgress();
    }

    /// <summary>
    /// Shows the marker when a friend's user id is stored for this level. The avatar is loaded only
    /// if that user is in the current friend dictionary, read through the nested picture, data and
    /// url entries. If the level has an entry but the user is not found, the marker shows whatever
    /// image it already had.
    /// </summary>
    void RefreshFriendProgress()
    {
        if (UserSocialManager.Instance.SocialSave.FriendProgress.ContainsKey(Id))
        {
            friendProgress.SetActive(true);
            string userId = UserSocialManager.Instance.SocialSave.FriendProgress[Id];
            var friendsDic = UserSocialManager.Instance.SocialSave.CurrentFriendDictionary;
            if (friendsDic.ContainsKey(userId))
            {
                var friend = friendsDic[userId] as Dictionary<string, object>;
                var picture = friend["picture"] as Dictionary<string, object>;
                var data = picture["data"] as Dictionary<string, object>;
                // The coroutine runs on the network host, so the download is not tied to this
                // icon's own active state.
                Singleton<NetworkHost>.Instance.StartCoroutine(
                    Singleton<NetworkHost>.Instance.UpdateImage(data["url"] as string, friendImage, false, string.Empty));
            }
        }
        else
        {
            friendProgress.SetActive(false);
        }
    }

    void OnEnable()
    {
        unlockEffect.SetActive(false);
        CitrusEventManager.instance.AddListener<MapRewardCollectEvent>(OnMapRewardCollectEvent);
        CitrusEventManager.instance.AddListener<IconMoveFinishEvent>(OnIconMoveFinishEvent);
        CitrusEventManager.instance.AddListener<IconMoveStartEvent>(OnIconMoveStartEvent);
    }

    void OnDisable()
    {
        CitrusEventManager.instance.RemoveListener<MapRewardCollectEvent>(OnMapRewardCollectEvent);
        CitrusEventManager.instance.RemoveListener<IconMoveFinishEvent>(OnIconMoveFinishEvent);
        CitrusEventManager.instance.RemoveListener<IconMoveStartEvent>(OnIconMoveStartEvent);
    }

	// Update is called once per frame
	void Update () {
        // Only the vertical screen position is tested. The children are toggled, not the icon
        // itself, so Update keeps running while they are hidden.
        Vector3 pos = Camera.main.WorldToScreenPoint(transform.position);
        bool onScreen = pos.y > 0 && pos.y < Screen.height;

        for (int i = 0; i < transform.childCount; i++)
        {
            var child = transform.GetChild(i);
            child.gameObject.SetActive(onScreen);
        }
    }

    public void ShowMapReward()
    {
        // Returns before the tutorial check, so a locked screen does not advance the tutorial.
        if (GameMenuMain.Instance.bLockScreen)
            return;
        GameTutorialMain.Instance.CheckIsTutorialBtn(GameTutorialMain.ButtonFunctionType.NEXT);
        // Only the first content item decides the result: a Reward-type item opens the reward
        // view, and any other type shows the "Map_Reward_Des" message.
        if (rewardData != null && rewardData.mapReward.Content.Count > 0)
        {
            if (GameItemManager.Instance.GetItem(rewardData.mapReward.Content[0]).Type == (int)GameItem.Type.Reward)
            {
                GameMenuMain.Instance.ShowMapRewardView(Id, false);
            }
            else
            {
                GameMenuMain.Instance.ShowMessage("Map_Reward_Des", null);
            }
        }
    }

    void OnMapRewardCollectEvent(MapRewardCollectEvent e)
    {
    }

    /// <summary>
    /// Refresh the specific Level View.
    /// </summary>
    /// <param name="levelId"></param>
	public void Refresh(int levelId)
	{
        Id = levelId;
        // Null when the level has no map reward, which makes ShowMapReward do nothing.
        rewardData = GameMapRewardManager.Instance.MapRewardDic.ContainsKey(levelId) ? GameMapRewardManager.Instance.MapRewardDic[levelId] as GameDataMapReward : null;

		int clearLevelId = UserStatusManager.Instance.GetClearedLevel ();
		bool bShowMapLockImage = GameMenuMain.Instance.NeedUnlockEnteringMap (clearLevelId);

		// While moving on to the next level, or while the entering map still needs unlocking, the
		// highlight stays on the last cleared level; otherwise it goes to the next one. With 12
		// cleared, that is level 12 or level 13.
		if (GameLevelManager.Instance.GoToNextLevel || bShowMapLockImage)
			circleEffect.SetActive (Id == clearLevelId);
		else
			circleEffect.SetActive (Id == (clearLevelId + 1));

        TopImg.sprite = GameMenuMain.Instance.GetLevelSprite(levelId);

        TopImg.SetNativeSize();

       
        AddLevelNumAndStars();

        RefreshFriendProgress();
	}

	public void OnIconMoveFinishEvent(IconMoveFinishEvent e){
		int clearLevelId = UserStatusManager.Instance.GetClearedLevel ();
		// When the move finishes, the highlight passes from the cleared level to the one after it.
		if (Id == clearLevelId + 1) {
			circleEffect.SetActive (true);
		}
		else if(Id == clearLevelId){
			circleEffect.SetActive (false);
		}
	}

	public void OnIconMoveStartEvent(IconMoveStartEvent e){
		int clearLevelId = UserStatusManager.Instance.GetClearedLevel ();
		if (Id == clearLevelId + 1) {
			unlockEffect.SetActive (true);

			// Hides the unlock effect again after 1.5 seconds.
			UnityTimer.Start(this, 1.5f, new Callback(()=>{
				unlockEffect.SetActive (false);
			}));

			// Clears the flag Refresh reads, so later refreshes highlight the level after the
			// cleared one.
			GameLevelManager.Instance.GoToNextLevel = false;

			// Reloads this level's sprite at the moment it becomes the next playable level.
			TopImg.sprite = GameMenuMain.Instance.GetLevelSprite(Id);
		}
	}


	public void UpdateTopGroup()
    {
    }
    
	/// <summary>
	/// Add the Number and stars of each level.
	/// </summary>
	protected void AddLevelNumAndStars()
    {
        numberText.GetComponent<Text>().text = Id.ToString();
        var textShadow = numberText.GetComponent<Shadow>();

        
        // Cleared levels get a star image when at least one star was earned and a green number
        // shadow; other levels get no stars and a grey shadow.
        if (Id <= UserStatusManager.Instance.GetClearedLevel())
        {
            int starNum = UserDataManager.Instance.LevelDataSave.GetLevelStarNum(Id);

            if (starNum > 0)
            {
                starsImg.enabled = true;
                starsImg.sprite = GameMenuMain.Instance.GetlevelStarSprite(starNum);
                starsImg.SetNativeSize();
            }
            else
                starsImg.enabled = false;

            textShadow.effectColor = new Color(0.16f, 0.52f, 0.17f);
        }
        else
        {
            starsImg.enabled = false;
            textShadow.effectColor = new Color(0.29f, 0.29f, 0.29f);
        }
    }

	public	float  PlayLevelRewardAnimation()
	{
		return 0;
	}


}
