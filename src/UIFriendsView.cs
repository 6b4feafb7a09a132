/*
 * Runs a level leaderboard with a friends tab and a world tab. Show(levelId) picks the level. Each
 * enable fills the player row and, if the refresh flag allows, fetches friend scores, world rank
 * and friend info. A 60 s timer then allows the next fetch. While enabled, a coroutine redraws
 * both tabs every 3 seconds from the scores cached in SocialSave, so fetched data appears once it
 * arrives. Rows and backgrounds are created on demand and reused.
 */
using UnityEngine;
using System.Collections.Generic;
using CitrusFramework;
using System.Collections;

public class UIFriendsView : UIMoveAnimationView
{


    public UIFriend player;
    public GameObject friendGroup;
    public GameObject worldGroup;
    public Transform friendBgGrid;
    public Transform friendRankGrid;
    public Transform worldBgGrid;
    public Transform worldRankGrid;

    public GameObject bgPrefab;
    public GameObject friendPrefab;

    /// <summary>
    /// The world tab shows at most this many rows.
    /// </summary>
    const int MaxWorldRankNum = 30;
    private int mLevelId;
    /// <summary>
    /// Starts true. It is cleared when a fetch is issued, and set again by the 60 s timer or by a
    /// change of level.
    /// </summary>
    bool needRefreshFriendDatas = true;

    void SetPlayer()
    {
		// Runs on each enable, using the mLevelId set by Show. Rank 100 shows
		// "UnRanked" unless rankPics holds 100 sprites.
		FriendInfo player = new FriendInfo();
		player.UDID = UserStatusManager.Instance.GetCurrentUserId();
		player.Name = UserStatusManager.Instance.GetName();
		player.Icon = UserStatusManager.Instance.GetIcon();
		this.player.SetFriend(player.UDID, player, UserDataManager.Instance.LevelDataSave.GetLevelScores( mLevelId).ToString(), 100);
    }

    public void Show(int levelId)
    {
       // A new level forces a fetch on the next enable, even inside the 60 s window.
       if ( mLevelId != levelId)
        {
            ResetNeedRefreshFriendDatas();
        }
        mLevelId = levelId;
        Show();
    }

    void OnEnable()
    {
        SetPlayer();
        if (needRefreshFriendDatas)
        {
            needRefreshFriendDatas = false;
            NetworkHost.Instance.FetchFriendsScore(mLevelId, UserSocialManager.Instance.SocialSave.FriendIDs);
            NetworkHost.Instance.FetchRank(mLevelId);
            UserSocialManager.Instance.FetchAllFriendInfos();
            UnityTimer.Instance.StartTimer(this, 60, ResetNeedRefreshFriendDatas);
        }
        StartCoroutine(UpdateViews());
    }

    void OnDisable()
    {
        StopAllCoroutines();
    }

    void ResetNeedRefreshFriendDatas()
    {
        needRefreshFriendDatas = true;
    }

    IEnumerator UpdateViews()
    {
        // The coroutine draws once, waits 3 s and starts a new copy of itself. StopAllCoroutines
        // in OnDisable ends the chain.
        RefreshFriendsView(UserSocialManager.Instance.SocialSave.FriendIDs.Count);
        RefreshWorldView(MaxWorldRankNum);
        yield return new WaitForSeconds(3f);
        StartCoroutine(UpdateViews());
    }

    public void RefreshFriendsView(int count)
    {
        RefreshFriendBgs(count);
        List<FriendScore> scores = null;
        if (UserSocialManager.Instance.SocialSave.TrytoGetFriendScores(mLevelId.ToString(), out scores))
        {
            List<FriendInfo> friends  = UserSocialManager.Instance.GetFriendsLevelRank(mLevelId, scores);
			// Friends come back in rank order, so entry i becomes rank i + 1. Drawing stops once
			// count rows are done.
			for (int i = 0; i < friends.Count; i++)
			{
				if (i >= count)
				{
					return;
				}
				RefreshRank(friendRankGrid, i, scores, friends[i]);
			}
        }
    }

    public void RefreshWorldView(int count)
    {
        RefreshWorldBgs(count);
        List<FriendScore> scores = null;
        if (UserSocialManager.Instance.SocialSave.TrytoGetWorldScores(mLevelId.ToString(), out scores))
        {
            List<FriendInfo> friends = UserSocialManager.Instance.GetLevelRank(mLevelId, scores);

            for (int i = 0; i < friends.Count; i++)
			{
				if (i >= count)
				{
					return;
				}
				RefreshRank(worldRankGrid, i, scores, friends[i]);
            }
        }
    }

    void RefreshFriendBgs(int count)
    {
        RefreshBgs(friendBgGrid, count);
    }

    void RefreshWorldBgs(int count)
    {
        RefreshBgs(worldBgGrid, count);
    }

    void RefreshBgs(Transform grid, int count)
    {
        // One background covers two rows. For count 5, backgrounds are added until childCount is
        // 3, because 2 × 2 < 5 but 3 × 2 ≥ 5. Extra backgrounds are never removed.
        while (( grid.childCount) * 2 < count)
        {
            GameObject bgObj = Instantiate(bgPrefab);
            bgObj.transform.SetParent(grid, false);
        }
    }

    void RefreshRank(Transform grid, int idx, List<FriendScore> scores, FriendInfo friend)
    {
		// A friend without a matching UDID in scores gets no row.
		FriendScore target = scores.Find(s => { return s.UDID == friend.UDID; });
		if (target != null)
		{
			if (grid.childCount <= idx)
			{
				while (grid.childCount <= idx)
				{
					GameObject friendObj = Instantiate(friendPrefab);
					friendObj.transform.SetParent(grid, false);
					UIFriend row = friendObj.GetComponent<UIFriend>();
					row.SetFriend(target.UDID, friend, target.Score, idx + 1);
				}
			}
			else
			{
				Transform t = grid.GetChild(idx);
				UIFriend row = t.GetComponent<UIFriend>();
				row.SetFriend(target.UDID, friend, target.Score, idx + 1);
			}
		}
    }

    void ShowSubViews(int type)
    {
        friendGroup.SetActive(type == 0);
        worldGroup.SetActive(type == 1);
    }

    public void OnFriends()
    {
        int fCount = UserSocialManager.Instance.SocialSave.FriendIDs.Count;
        // The friends tab is only redrawn here when its row count differs from the friend count.
        // The world tab is only redrawn when it has no rows.
        if (friendRankGrid.childCount != fCount)
        {
            RefreshFriendsView(fCount);
        }
        ShowSubViews(0);
    }

    public void OnWorld()
    {
        if (worldRankGrid.childCount == 0)
        {
            RefreshWorldView(MaxWorldRankNum);
        }
        ShowSubViews(1);
    }
}
