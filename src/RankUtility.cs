using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using CitrusFramework;

/// <summary>
/// Friends' rankings of a level: sends the player's scores and name to the server and keeps the
/// friend beaten by the last result.
/// </summary>
public class RankUtility : Singleton<RankUtility>
{
	//! Times the friends' scores are fetched again after a level
	public const int MaxFetchCount = 3;
	//! Seconds to wait for one answer
	public const float FetchTimeout = 5f;

	private FriendScore mDefeatedFriendScore;
	private int mFetchCount = 0;

	public void Init()
	{
		mDefeatedFriendScore = null;
		mFetchCount = 0;
	}

	/// <summary>
	/// Sends the score, then fetches the friends' scores of the level until they arrive.
	/// </summary>
	public IEnumerator crSetScore(int level, int score)
	{
		NetworkHost.Instance.UpdateScore(level, score);
		List<FriendScore> scores;
		while (mFetchCount < MaxFetchCount)
		{
			++mFetchCount;
			NetworkHost.Instance.FetchFriendsScore(level, UserSocialManager.Instance.SocialSave.FriendIDs);
			float wait = 0f;
			while (wait < FetchTimeout)
			{
				if (UserSocialManager.Instance.SocialSave.TrytoGetFriendScores(level.ToString(), out scores))
					yield break;
				wait += Time.deltaTime;
				yield return null;
			}
		}
	}

	/// <summary>
	/// Sends the player's name and picture to the ranking once.
	/// </summary>
	public IEnumerator crSetUserInfo()
	{
		NetworkHost.Instance.ChangeName(UserStatusManager.Instance.GetName());
		NetworkHost.Instance.ChangePortrait();
		UserStatusManager.Instance.SetUpdateRankInfo(1);
		yield break;
	}

	/// <summary>
	/// The friends' scores of the level with the player's, best first. The best friend whose score
	/// lies between the player's saved best and this score is kept as the defeated friend.
	/// </summary>
	public List<FriendScore> GetCurrentFriendScoreList(int level, int score)
	{
		List<FriendScore> list = new List<FriendScore>();
		List<FriendScore> friends;
		if (UserSocialManager.Instance.SocialSave.TrytoGetFriendScores(level.ToString(), out friends))
			list.AddRange(friends);

		string selfId = UserStatusManager.Instance.GetCurrentUserId();
		list.RemoveAll(s => s.UDID == selfId);
		int oldScore = UserDataManager.Instance.LevelDataSave.GetLevelScores(level);
		foreach (FriendScore friend in list)
		{
			int friendScore = int.Parse(friend.Score);
			if (friendScore >= oldScore && friendScore < score && (mDefeatedFriendScore == null || friendScore > int.Parse(mDefeatedFriendScore.Score)))
				mDefeatedFriendScore = friend;
		}

		// UIRankUser knows the player's row by the Facebook id.
		FriendScore self = new FriendScore();
		self.UDID = UserStatusManager.Instance.GetCurrentUserFBId();
		self.Name = UserStatusManager.Instance.GetName();
		self.Score = Mathf.Max(score, oldScore).ToString();
		self.Image = UserStatusManager.Instance.GetIconUrl();
		list.Add(self);
		list.Sort((a, b) => int.Parse(b.Score).CompareTo(int.Parse(a.Score)));
		return list;
	}

	public FriendScore GetDefeatedFriendScore()
	{
		return mDefeatedFriendScore;
	}

	public void ResetDefeatedFriendScore()
	{
		mDefeatedFriendScore = null;
	}

	public void ResetFetchCount()
	{
		mFetchCount = 0;
	}
}
