/*
 * Drives the end-of-level panel: it records the result, shows the stars and score, fills a friend
 * ranking, and routes the player to share, quit, replay or the next level. SetWin must run before
 * Show, because it stores the old-score flag and the Win state that ShowStars, PostShow and
 * CheckGoToNext read later. QuitLevel and NextLevel first call CheckShare; when sharing is due, it
 * closes the panel and PostClose opens a share view. The ranking is filled over several frames by
 * a coroutine that reuses existing grid rows and creates only the rows still missing.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using CitrusFramework;
using UnityEngine.UI;

public class UIPuzzleGameEnd : UIMoveAnimationView
{
    [SerializeField]
    private GameObject Win;
    [SerializeField]
    private GameObject Quit;
    [SerializeField]
    private Button Next;
    [SerializeField]
    private Animator StarAnimator;

    public Text levelNum;
    public PoppingScore finalScore;
    public RectTransform rankGrid;
    public GameObject userRankPrefab;
    public GameObject facebookGroup;
    public GameObject nonFacebookGroup;

    public List<RectTransform> locators;
    public List<Image> Stars;
    public GameObject rankTitle;
    public List<float> poppingDuration;
    public Text earning;

    private int starCount;
    /// <summary>
    /// Set from SetWin; when true, CheckShare gives no level-based share and CheckGoToNext turns
    /// off both next-level flags.
    /// </summary>
    private bool oldScore;
    /// <summary>
    /// Set only by CheckShare and read in PostClose, so the share view opens after the close
    /// animation ends rather than on top of the panel.
    /// </summary>
    private bool bShowShare = false;

	void Awake()
	{
		// The button disables itself after one press, so a double tap cannot start NextLevel
		// twice.
		Next.onClick.AddListener (delegate 
        {
          	Next.GetComponent<DG.Tweening.DOTweenAnimation>().DORestart(true);
          	NextLevel();
          	ToggleButtonActive(false);
        });
	}
    void OnEnable()
    {
        CitrusEventManager.instance.AddListener<FacebookLogInEvent>(OnFacebookLogInEvent);
    }
    void OnDisable()
    {
        CitrusEventManager.instance.RemoveListener<FacebookLogInEvent>(OnFacebookLogInEvent);
    }

    /// <summary>
    /// starNum picks a popping duration by its position, so it must be at least 1: three stars
    /// reads poppingDuration[2]. The earning text always shows the configured win earning, whether
    /// bWin is true or false.
    /// </summary>
    public void SetWin(bool bWin, int score, List<KeyValuePair<GameDataItem, int>> itemList, int starNum, bool bOldScore)
    {
        oldScore = bOldScore;

        Singleton<BIUtility>.Instance.CompleteGame(score, starNum, GameLevelManager.Instance.HaveUseSkin, bOldScore);

        earning.text = "+" + GameValueManager.Instance.GetValue((int)GameValueManager.ValueID.WinEarning).Value;

        int lastLevel = UserStatusManager.Instance.GetLastVisitedLevel();
        levelNum.text = "Level " + lastLevel.ToString();
        Win.SetActive(bWin);
        Next.gameObject.SetActive(bWin);
        finalScore.SetFinalScoreAndDuration(score, poppingDuration[starNum - 1]);
        finalScore.ResetText();

        // Exactly one of the two groups is visible: the friend ranking when logged in, the login
        // prompt otherwise.
        facebookGroup.SetActive(Facebook.Unity.FB.IsLoggedIn);
        nonFacebookGroup.SetActive(!Facebook.Unity.FB.IsLoggedIn);
        rankTitle.transform.localScale = Vector3.one * 0.9f * GameUtility.GetFontScaleFactor();

    }
    public override void Show()
    {
        base.Show();
		ShowStars();
    }
    public override void Close()
    {
        base.Close();
        ToggleButtonActive(false);
    }
    /// <summary>
    /// Opens the friend-pass share view when a beaten friend exists, otherwise the plain share view
    /// for the level.
    /// </summary>
    public override void PostClose()
    {
        base.PostClose();
        if (bShowShare)
        {
            int lastLevel = UserStatusManager.Instance.GetLastVisitedLevel();
            bool haveFriendRecord = Singleton<RankUtility>.Instance.GetDefeatedFriendScore() != null;
            if(haveFriendRecord)
            {
                GameMain.Instance.ShowPassFriendShareView(lastLevel);
            }
            else
            {
                GameMain.Instance.ShowShareWithId(lastLevel);
            }

        }
    }
	public void StartPoppingScore()
	{
        finalScore.StartPopping();
	}
    /// <summary>
    /// Score popping and the finish tutorial check run only on a win, after the show animation has
    /// finished.
    /// </summary>
    public override void PostShow()
    {
        base.PostShow();
        if(Win.activeSelf)
        {
            GameTutorialMain.Instance.CheckTutorialToggleFinishLevel(UserStatusManager.Instance.GetLastVisitedLevel());
            StartPoppingScore();
        }
    }
	/// <summary>
	/// Reads the star count from the level itself rather than the starNum given to SetWin. On a
	/// loss, every star is cleared whatever the count.
	/// </summary>
	void ShowStars()
	{
        starCount = GameMain.Instance.Level.GetStarsNum();
        StarAnimator.GetComponent<UIStarSound>().SetStarCount(starCount);
        StarAnimator.SetBool("bShow", true);

        // Earned stars are fully opaque with their first child shown. The rest are made transparent
        // and their first child is hidden. With 2 stars out of 3, only Stars[2] is cleared.
        for (int i = 0; i < Stars.Count; ++i)
        {
            if (starCount >= (i+1) && Win.activeSelf)
            {
                Stars[i].color = new Color(1f, 1f, 1f, 1f);
                Stars[i].transform.GetChild(0).gameObject.SetActive(true);
            }               
            else
            {
                Stars[i].color = new Color(0f, 0f, 0f, 0f);
                Stars[i].transform.GetChild(0).gameObject.SetActive(false);
            }
                
        }
    }

    /// <summary>
    /// When CheckShare returns true, the panel is already closing and the share view follows in
    /// PostClose; otherwise the game quits right away. The next-level flags are set in both cases.
    /// </summary>
    public void QuitLevel()
    {
        if(!CheckShare())
        {
            GameMain.Instance.Quit(true);
        }

        CheckGoToNext(false);
    }
    public void ResetLevel()
    {
        // The reset waits 0.8 seconds on a timer so the panel can animate out first.
        Singleton<UnityTimer>.Instance.StartTimer(this, 0.8f, GameMain.Instance.ResetGame);

        Close();
    }
    public void NextLevel()
    {
        if(!CheckShare())
        {
            GameMain.Instance.Quit(true);
        }

        CheckGoToNext(true);
		GameTutorialMain.Instance.CheckIsTutorialBtn(GameTutorialMain.ButtonFunctionType.NEXT);
    }
    /// <summary>
    /// Arms the next-level step only when the level just played is the highest cleared one and is
    /// not the last level. Replaying an older level leaves both flags untouched.
    /// </summary>
    public void CheckGoToNext(bool bShowPopup)
    {
        int lastLevel = UserStatusManager.Instance.GetLastVisitedLevel();
        if(lastLevel == UserStatusManager.Instance.GetClearedLevel())
        {
            if (lastLevel < GameLevelManager.Instance.GetLevelCount())
            {
                GameLevelManager.Instance.GoToNextLevel = !oldScore;
                GameLevelManager.Instance.ShowPopup = bShowPopup && !oldScore;
            }
                
        }                
    }
    bool CheckShare()
    {
        bShowShare = false;
        int lastLevel = UserStatusManager.Instance.GetLastVisitedLevel();
        int startShareLevel = GameValueManager.Instance.GetValue((int)GameValueManager.ValueID.ShareStartLevel).Value;
        int offsetShareLevel = GameValueManager.Instance.GetValue((int)GameValueManager.ValueID.SharePeriod).Value;
        bool haveFriendRecord = Singleton<RankUtility>.Instance.GetDefeatedFriendScore() != null;
        // Example: with a start level of 5 and a period of 3, a first clear of level 11 gives (11
        // - 5) % 3 = 0, so sharing is due. A beaten friend triggers sharing on its own.
        if (haveFriendRecord || (!oldScore && lastLevel == UserStatusManager.Instance.GetClearedLevel() && lastLevel >= startShareLevel && ((lastLevel - startShareLevel) % offsetShareLevel == 0)))
        {
            bShowShare = true;
            Close();
            return true;
        }
        return false;
    }

    /// <summary>
    /// Rows beyond the new list length are hidden, not destroyed, so a later, longer list can reuse
    /// them.
    /// </summary>
    public void UpdateRank(List<FriendScore> scoreList)
    {
        int currentCount = rankGrid.childCount;
        for(int i = scoreList.Count; i < currentCount; ++i)
        {
            rankGrid.GetChild(i).gameObject.SetActive(false);
        }
        StartCoroutine(crUpdateRank(scoreList, currentCount));        
    }

    IEnumerator crUpdateRank(List<FriendScore> scoreList, int currentCount)
    {
        for (int i = 0; i < scoreList.Count; ++i)
        {
            // Yielding a plain value makes the Unity coroutine resume on the next frame, so one
            // row is set up per frame.
            yield return 5;
            UIRankUser rankUser = null;
            if (i < currentCount)
            {
                var scoreObject = rankGrid.GetChild(i).gameObject;
                scoreObject.SetActive(true);
                rankUser = scoreObject.GetComponent<UIRankUser>();
            }
            else
            {
                var scoreObject = GameObject.Instantiate(userRankPrefab);
                scoreObject.transform.SetParent(rankGrid.transform, false);
                rankUser = scoreObject.GetComponent<UIRankUser>();
            }

            // Ranks start at 1. The last entry is flagged so its row hides its background.
            rankUser.UpdateInformation(scoreList[i], i + 1, i + 1 == scoreList.Count);
        }        
    }
    public void LogInFacebook()
    {
        Singleton<NetworkHost>.Instance.LoginWithFB(FacebookLogInPlace.None);
    }
    /// <summary>
    /// After a Facebook login, rebuilds the ranking from the saved score of the last visited level
    /// and swaps the groups.
    /// </summary>
    void OnFacebookLogInEvent(FacebookLogInEvent e)
    {
        int lastLevel = UserStatusManager.Instance.GetLastVisitedLevel();
        int currentScore = UserDataManager.Instance.LevelDataSave.GetLevelScores(lastLevel);
        UpdateRank(Singleton<RankUtility>.Instance.GetCurrentFriendScoreList(lastLevel, currentScore));
        facebookGroup.SetActive(true);
        nonFacebookGroup.SetActive(false);
    }

    public override bool IfShowOpenSound()
    {
        return false;
    }
}
