using UnityEngine;
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using CitrusFramework;

public class UserStatusManager
{
    private static UserStatusManager sSelf;
    public static UserStatusManager Instance
    {
        get
        {
			if (sSelf == null)
			{
				sSelf = new UserStatusManager ();
				sSelf.Init ();
			}
            return sSelf;
        }
    }

	protected UserStatus UserSave;

    public UserStatusManager()
    {

    }

    protected void Init()
    {
        UserSave = new UserStatus (GetCurrentUser());
		long sessionCount = GetSessionCount ();
	
		//Server ab test id
		if (GetABTestId() == 0)
		{
			SetABTestId(UnityEngine.Random.Range (1, 3));
		}
		//Register date
		if (GetRegisterDate ()== 0)
		{
			SetRegisterDate (System.DateTime.Now.Ticks);
		}

		SetSessionCount (sessionCount + 1);
	}

    private void InitFromFirstSession()
    {

    }

	public bool IsNewPlayer()
	{
		return GetSessionCount () == 1;
	}


    #region private function
    protected void AddStatus(UserStatus.StatusType type, long value)
    {
        SetStatus(type, GetStatus(type) + value);
    }

    protected void SetStatus(UserStatus.StatusType type, long value)
    {
        UserSave.Status[(int)type] = value;
        UserSave.Save();
        TryToSetUpdateTicks();
    }

    protected long GetStatus(UserStatus.StatusType type)
    {
        return UserSave.Status[(int)type];
    }

    protected void SetTutorial(int index, long value)
    {
        UserSave.Tutors[index] = value;
        UserSave.Save();

	}

	public List<long> GetTutorials()
	{
		return UserSave.Tutors;
	}

	public void SetAchievement(int index, int value)
	{
		UserSave.Achievements[index] = value;
		UserSave.Save();
	}
	
	public List<int> GetAchievements()
	{
		return UserSave.Achievements;
	}

    public void SetAllAchievements(List<JSONObject> list)
    {
        UserSave.Achievements.Clear();
        for (int i = 0; i < list.Count; ++i)
        {
            UserSave.Achievements.Add((int)list[i].n);
        }
        int gameAchievementCount = GameAchievementManager.Instance.AchievementDic.Count;
        while (GetAchievements().Count < gameAchievementCount)
        {
            UserSave.Achievements.Add(-1);
        }
    }

    public void SetAllTutors(List<JSONObject> list)
    {
        UserSave.Tutors.Clear();
        for (int i = 0; i < list.Count; ++i)
        {
            UserSave.Tutors.Add((int)list[i].n);
        }
        int chapterCount = GameTutorialManager.Instance.GetChapterMax();
        while (GetTutorials().Count < chapterCount)
        {
            UserSave.Tutors.Add(-1);
        }
    }

    public void ResetAllTutors()
    {
        UserSave.Tutors.Clear();
        int chapterCount = GameTutorialManager.Instance.GetChapterMax();
        while (GetTutorials().Count < chapterCount)
        {
            UserSave.Tutors.Add(-1);
        }
    }

    public void SetComic(int index, int value)
	{
		UserSave.Comics[index] = value;
		UserSave.Save();
	}
	
	public List<int> GetComics()
	{
		return UserSave.Comics;
	}
	
	public List<int> GetUnlocks()
	{
		return UserSave.Unlocks;
	}

	public void SetUnlocks(int index, int value)
	{
		UserSave.Unlocks[index] = value;
		UserSave.Save();
	}

	public void AddMapReward(int index)
	{
		//因為有時候可能會收到重複的map獎勵儲存時
		//傳到server可能會當掉
		if (!UserSave.MapRewardCollection.Contains (index)) 
		{
			UserSave.MapRewardCollection.Add (index);
			UserSave.Save ();
		}
	}

	public List<int> GetMapReward()
	{
		return UserSave.MapRewardCollection;
	}

	public void SetAllMapRewards(List<JSONObject> list)
	{
		UserSave.MapRewardCollection.Clear ();
		for (int i = 0; i < list.Count; ++i) 
		{
			UserSave.MapRewardCollection.Add((int)list[i].n);
		}
	}



	public void SaveData()
	{
		UserSave.Save ();
	}

	public bool TryToSetClearedLevel(int value)
	{
		if ( value > 5000)
			return false;
		
		if (GetClearedLevel() < value)
		{
			SetClearedLevel (value);
			return true;
		}
		else 
			return false;
	}

    public void SetClearedLevel(int value)
    {
        SetStatus(UserStatus.StatusType.MainLevel, value);
    }

    public int GetClearedLevel()
    {
        return (int)GetStatus(UserStatus.StatusType.MainLevel);
    }

	public void SetLastVisitedLevel(int value)
	{
		SetStatus(UserStatus.StatusType.LastVisitedLevel, value);
	}

	public int GetLastVisitedLevel()
	{
		return (int)GetStatus(UserStatus.StatusType.LastVisitedLevel);
	}

	public void SetDavinciPurchase(int value)
	{
		SetStatus(UserStatus.StatusType.PurchaseDavinci, value);
	}

	public int GetDavinciPurchase()
	{
		return (int)GetStatus(UserStatus.StatusType.PurchaseDavinci);
	}

	public void SetHotDealPurchase(int value)
	{
		SetStatus(UserStatus.StatusType.PurchaseHotDeal, value);
	}

	public int GetHotDealPurchase()
	{
		return (int)GetStatus(UserStatus.StatusType.PurchaseHotDeal);
	}

	public void SetLastMapStatus(int value)
	{
		SetStatus(UserStatus.StatusType.LastMapStatus, value);
	}

	public int GetLastMapStatus()
	{
		return (int)GetStatus(UserStatus.StatusType.LastMapStatus);
	}

	public bool TryToSetUnlockWorld(int  value)
	{
		if (value < GetUnlockWorld ())
			return false;

		SetUnlockWorld(value);
		return true;
	}

	public void SetUnlockWorld(long value)
	{
		SetStatus(UserStatus.StatusType.UnlockWorld, value);
	}

	public int GetUnlockWorld()
	{
		return (int)GetStatus(UserStatus.StatusType.UnlockWorld);
	}

	public bool TryToSetUnlockLevel(int  value)
	{
		if (value < GetUnlockLevel ())
			return false;
		
		SetUnlockLevel(value);
		return true;
	}


	public void SetUnlockLevel(long value)
	{
		SetStatus(UserStatus.StatusType.UnlockLevel, value);
	}

	public int GetUnlockLevel()
	{
		return (int)GetStatus(UserStatus.StatusType.UnlockLevel);
	}

	public void SetSendLife(long value)
	{
		SetStatus(UserStatus.StatusType.TotalLifeSend, value);
	}
	
	public int GetSendLife()
	{
		return (int)GetStatus(UserStatus.StatusType.TotalLifeSend);
	}

	public void SetIAPCount(long value)
	{
		SetStatus(UserStatus.StatusType.TotalIAP, value);
	}
	
	public int GetIAPCount()
	{
		return (int)GetStatus(UserStatus.StatusType.TotalIAP);
	}

	public void SetClawMachinePopup(long value)
	{
		SetStatus(UserStatus.StatusType.ClawMachinePopup, value);
	}

	public int GetClawMachinePopup()
	{
		return (int)GetStatus(UserStatus.StatusType.ClawMachinePopup);
	}

    public enum DiamondStatus
    {
        plus_five=0,
        buy_gems=1,
        refill_lives=2,
        buy_items=3,
        unlock_level=4,
        on_sale_banner=5,
        link_source=6,
        unknown=7
    }

    public static DiamondStatus currentDiamondStatus = DiamondStatus.unknown;

    public static bool bFirstTimeInMap = true;

	public void SetPlusFiveAdCount(long value)
	{
		SetStatus(UserStatus.StatusType.TotalPlusFiveAdSeen, value);
	}

	public int GetPlusFiveAdCount()
	{
		return (int)GetStatus(UserStatus.StatusType.TotalPlusFiveAdSeen);
	}

	public void SetMapAdCount(long value)
	{
		SetStatus(UserStatus.StatusType.TotalMapAdSeen, value);
	}

	public int GetMapAdCount()
	{
		return (int)GetStatus(UserStatus.StatusType.TotalMapAdSeen);
	}

	public void SetFreeClawCount(long value)
	{
		SetStatus(UserStatus.StatusType.FreeClawMachineUsed, value);
	}

	public int GetFreeClawCount()
	{
		return (int)GetStatus(UserStatus.StatusType.FreeClawMachineUsed);
	}

	public void SetTutorLottoryUsed(long value)
	{
		SetStatus(UserStatus.StatusType.TutorLottoryUsed, value);
	}
	
	public int GetTutorLottoryUsed()
	{
		return (int)GetStatus(UserStatus.StatusType.TutorLottoryUsed);
	}

	public void SetHaveNewSkin(long value)
	{
		SetStatus(UserStatus.StatusType.HaveNewSkin, value);
	}

	public int GetHaveNewSkin()
	{
		return (int)GetStatus(UserStatus.StatusType.HaveNewSkin);
	}

	public void SetUnfinishedClawRewardId(long value)
	{
		SetStatus(UserStatus.StatusType.UnfinishedClawRewardId, value+1);
	}

	public int GetUnfinishedClawRewardId()
	{
		return (int)GetStatus(UserStatus.StatusType.UnfinishedClawRewardId)-1;
	}

	public void SetDuplicateItemExchange(long value)
	{
		SetStatus(UserStatus.StatusType.DuplicateItemExchange, value);
	}
	public int GetDuplicateItemExchange()
	{
		return (int)GetStatus(UserStatus.StatusType.DuplicateItemExchange);
	}

	public void SetDuplicateItemType(long value)
	{
		SetStatus(UserStatus.StatusType.DuplicateItemType, value);
	}
	public int GetDuplicateItemType()
	{
		return (int)GetStatus(UserStatus.StatusType.DuplicateItemType);
	}

    public void SetUpdateRankInfo(long value)
    {
        SetStatus(UserStatus.StatusType.UpdateUserInfoInRank, value);
    }
    public int GetUpdateRankInfo()
    {
        return (int)GetStatus(UserStatus.StatusType.UpdateUserInfoInRank);
    }

	public void SetFreeSkinAdCount(long value)
	{
		SetStatus(UserStatus.StatusType.TotalFreeSkinAdSeen, value);
	}

	public int GetFreeSkinAdCount()
	{
		return (int)GetStatus(UserStatus.StatusType.TotalFreeSkinAdSeen);
	}


	public void SetPlusFiveAdTicks(long value)
	{
		SetStatus(UserStatus.StatusType.PlusFiveAdTicks, value);
	}

	public long GetPlusFiveAdTicks()
	{
		return GetStatus(UserStatus.StatusType.PlusFiveAdTicks);
	}

	public void SetFreeSkinAdTicks(long value)
	{
		SetStatus(UserStatus.StatusType.FreeSkinAdTicks, value);
	}
	public long GetFreeSkinAdTicks()
	{
		return GetStatus(UserStatus.StatusType.FreeSkinAdTicks);
	}

	public void SetMapAdTicks(long value)
	{
		SetStatus(UserStatus.StatusType.MapAdTicks, value);
	}
	
	public long GetMapAdTicks()
	{
		return GetStatus(UserStatus.StatusType.MapAdTicks);
	}

	public void SetClawMachineTicks(long value)
	{
		SetStatus(UserStatus.StatusType.ClawMachineTicks, value);
	}

	public long GetClawMachineTicks()
	{
		return GetStatus(UserStatus.StatusType.ClawMachineTicks);
	}

	public void SetLastInterstitialTicks(long value)
	{
		SetStatus(UserStatus.StatusType.LastInterstitialTicks, value);
	}

	public long GetLastInterstitialTicks()
	{
		return GetStatus(UserStatus.StatusType.LastInterstitialTicks);
	}

	public void SetReceiveLife(long value)
	{
		SetStatus(UserStatus.StatusType.TotalLifeReceive, value);
	}
	
	public int GetReceiveLife()
	{
		return (int)GetStatus(UserStatus.StatusType.TotalLifeReceive);
	}

	public void SetSendUnlock(long value)
	{
		SetStatus(UserStatus.StatusType.TotalUnlockSend, value);
	}
	
	public int GetSendUnlock()
	{
		return (int)GetStatus(UserStatus.StatusType.TotalUnlockSend);
	}

	public void SetSkinUses(long value)
	{
		SetStatus(UserStatus.StatusType.SkinUses, value);
	}
	
	public int GetSkinUses()
	{
		return (int)GetStatus(UserStatus.StatusType.SkinUses);
	}

	public void SetFailPurchaseCount(long value)
	{
		SetStatus(UserStatus.StatusType.PurchaseFailCount, value);
	}

	public int GetFailPurchaseCount()
	{
		return (int)GetStatus(UserStatus.StatusType.PurchaseFailCount);
	}

	public void SetLastFailPurchaseCount(long value)
	{
		SetStatus(UserStatus.StatusType.LastPurchaseFailCount, value);
	}
	
	public int GetLastFailPurchaseCount()
	{
		return (int)GetStatus(UserStatus.StatusType.LastPurchaseFailCount);
	}

	public void SetConsecutiveLogin(long value)
	{
		SetStatus (UserStatus.StatusType.ConsecutiveLogin, value);
	}
	
	public int GetConsecutiveLogin()
	{
		return (int)GetStatus (UserStatus.StatusType.ConsecutiveLogin);
	}
	
	public void SetAccumulateLogin(long value)
	{
		SetStatus (UserStatus.StatusType.AccumulateLogin, value);
	}
	
	public int GetAccumulateLogin()
	{
		return (int)GetStatus (UserStatus.StatusType.AccumulateLogin);
	}
	
	public void SetLastLoginTime(long value)
	{
		SetStatus (UserStatus.StatusType.LastLoginTime, value);
	}
	
	public long GetLastLoginTime()
	{
		return GetStatus (UserStatus.StatusType.LastLoginTime);
	}
	
	public void CheckLogin()
	{
		if (IsANewDay())
		{
			UpdateCurrentDay();
			UpdateStatusHistory();
			UserSocialManager.Instance.UpdatePerDay();
		}
		DateTime current = UnbiasedTime.Instance.Now ();
		
		bool consecutive = CheckConsecutiveLogin (current);
		bool accumulate = CheckAccumulateLogin (current);
		
		if (consecutive || accumulate) 
		{
			SetLastLoginTime (current.Ticks);
		}
		CitrusEventManager.instance.Raise<AchievementUpdateEvent>(new AchievementUpdateEvent());
	}

	public bool CheckConsecutiveLogin(DateTime current)
	{
		bool result = false;
		
		DateTime last = new DateTime (GetLastLoginTime ());
		DateTime next = last.AddDays (1);
		
		if (current.Year == next.Year && current.DayOfYear == next.DayOfYear) 
		{
			result = true;
			
			int newLoginTimes = GetConsecutiveLogin () + 1;
			SetConsecutiveLogin (newLoginTimes);
		}
		else if (current.Year == last.Year && current.DayOfYear == last.DayOfYear) 
		{
			result = false;
		}
		else
		{
			result = false;
		
			if (current.CompareTo (last) > 0) 
			{
				result = true;
				SetConsecutiveLogin (1);
			}
		}
		return result;
	}
	
	public bool CheckAccumulateLogin(DateTime current)
	{
		bool result = false;
		
		DateTime last = new DateTime (GetLastLoginTime ());
		
		if (current.Year == last.Year && current.DayOfYear == last.DayOfYear) 
		{
			result = false;
		}
		else if (current.CompareTo (last) < 0) 
		{
			result = false;
			
		}
		else 
		{
			result = true;
			
			int newLoginTimes = GetAccumulateLogin () + 1;
			SetAccumulateLogin (newLoginTimes);
		}
		return result;
	}

    public long GetChallengeScore()
    {
        return GetStatus(UserStatus.StatusType.ChallengeScore);
    }

    public bool TryToChangeChallengerScore(int score)
    {
        if (score <= GetChallengeScore())
            return false;
        SetStatus(UserStatus.StatusType.ChallengeScore, score);
        return true;
    }

    public int GetGainedStarReward()
    {
        return (int)GetStatus(UserStatus.StatusType.StarRewardID);
    }

    public void SetGainedStarReward(long value)
    {
        SetStatus(UserStatus.StatusType.StarRewardID, value);
    }

    public bool TryToGainStarReward(int id)
    {
        if (id <= GetGainedStarReward())
        {
            return false;
        }
        SetStatus(UserStatus.StatusType.StarRewardID, id);
        return true;
    }

	public void SetMagicTicks(long ticks)
	{
		SetStatus(UserStatus.StatusType.MagicTicks, ticks);
	}

	public long GetMagicTicks()
	{
		return GetStatus (UserStatus.StatusType.MagicTicks);
	}

	public void SetStaminaTicks(long ticks)
	{
		SetStatus(UserStatus.StatusType.StaminaTicksUTC, ticks);
	}
	
	public long GetStaminaTicks()
	{
		return GetStatus (UserStatus.StatusType.StaminaTicksUTC);
	}

	//回復體力的更正
	public string GetNextStaminaTime(int max, int recoverTime)
	{
		long lastTicks = GetStaminaTicks ();
		DateTime lastNotificationTime = DateTime.MinValue;
		lastNotificationTime = lastNotificationTime.AddTicks (lastTicks);
		
		DateTime nowUTC = UnbiasedTime.Instance.UtcNow();
		
		long timeGap = (long)(nowUTC - lastNotificationTime).TotalSeconds; // total gap in seconds
		long countNum = timeGap/(recoverTime*60);// 計算目前該補多少次體力
		
		if (countNum <0) 
		{
			countNum = 0;
		}
		
		long nextTimeGap = ((countNum+1)*recoverTime*60) - timeGap; //幾秒後可以補充下一次
		
		long minute = (nextTimeGap/60);
		long second = (nextTimeGap%60);
		
		return String.Format("{0:00}", minute) + ":" + String.Format("{0:00}", second);
	}

	public void SetUnlimitedStaminaTicks(long ticks)
	{
		SetStatus(UserStatus.StatusType.UnlimitedStaminaTicks, ticks);
	}
	
	public long GetUnlimitedStaminaTicks()
	{
		return GetStatus (UserStatus.StatusType.UnlimitedStaminaTicks);
	}

	public bool HaveUnlimitedStamina()
	{
		return UnbiasedTime.Instance.Now ().Ticks <= GetUnlimitedStaminaTicks ();
	}

	public int GetKitchenUnlockIndex()
	{
		return (int)GetStatus(UserStatus.StatusType.KitchenUnlockIndex);
	}
	
	public bool TryToUnlockKitchenIndex(int idx)
	{
		if (idx <= GetKitchenUnlockIndex())
		{
			return false;
		}
		SetKitchenUnlockIndex(idx);
		return true;
	}
	
	public void SetKitchenUnlockIndex(long value)
	{
		SetStatus(UserStatus.StatusType.KitchenUnlockIndex, value);
	}

	public int GetKitchenStoreUnlockTimes()
	{
		return (int)GetStatus(UserStatus.StatusType.KitchenStoreUnlockTimes);
	}
	
	public void SetKitchenStoreUnlockTimes(long value)
	{
		SetStatus(UserStatus.StatusType.KitchenStoreUnlockTimes, value);
	}
	
	public void AddKitchenStoreUnlockTimes()
	{
		SetStatus(UserStatus.StatusType.KitchenStoreUnlockTimes, GetStatus(UserStatus.StatusType.KitchenStoreUnlockTimes)+1);
	}

	public bool TryToStartTutorial(int index)
	{
		if (GetTutorials()[index] == -1)
		{
			SetTutorial(index, 0);
			return true;
		}
		return false;
	}

	public bool TryToFinishTutorial(int index)
	{
		SetTutorial(index, 1);
		return true;
	}

	//通知相關

	//檢查目前多少體力
	public void CheckUpdateStamina()
	{
		CheckUpdateValue (UserStatus.StatusType.StaminaTicksUTC, GameValueManager.ValueID.StaminaRecover, GameValueManager.ValueID.StaminaRecoverNum, GameValueManager.ValueID.StaminaLimit);		
	}
	public void CheckUpdateMagic()
	{
		CheckUpdateValue (UserStatus.StatusType.MagicTicks, GameValueManager.ValueID.MagicRecover, GameValueManager.ValueID.MagicRecoverNum, GameValueManager.ValueID.Stamina);		
	}

	public int GetItemIDByType(UserStatus.StatusType type)
	{
		int itemID = -1;
		if (type == UserStatus.StatusType.StaminaTicksUTC)
		{
			itemID = UserItemManager.staminaId;
		}
		else if (type == UserStatus.StatusType.MagicTicks)
		{
			itemID = UserItemManager.magicId;
		}
		return itemID;
	}
	
	private void CheckUpdateValue(UserStatus.StatusType ticksType, GameValueManager.ValueID recoverID, GameValueManager.ValueID recoverNumID, GameValueManager.ValueID recoverLimitID = GameValueManager.ValueID.None)
	{
		
		long lastTicks = GetStatus(ticksType);
		DateTime lastTime = DateTime.MinValue;
		lastTime = lastTime.AddTicks (lastTicks);
		
		TimeSpan timePassed = UnbiasedTime.Instance.UtcNow () - lastTime;
		long time = GameValueManager.Instance.GetValue((int)recoverID).Value;
		long timeBetweenPeriod = time * 60;
		
		long period = (long)(timePassed.TotalSeconds / timeBetweenPeriod);
		long valuePerPeriod = GameValueManager.Instance.GetValue((int)recoverNumID).Value;
		
		if (period > 0)
		{
			int limit = GameValueManager.Instance.GetValue((int)recoverLimitID).Value;
			//注意! 如果主角身上有"更新暫時上限的buff", 則這邊的limit會錯誤
			int addNum = limit;
			if (period*valuePerPeriod < limit)
			{
				addNum = (int)(period*valuePerPeriod);
			}
			
			UserItemManager.Instance.TryToAddValue(addNum, ticksType, recoverLimitID);
			
			double pass = timePassed.TotalSeconds % timeBetweenPeriod;
			TimeSpan newTime = TimeSpan.FromSeconds(pass);
			long newTicks = (UnbiasedTime.Instance.UtcNow() - newTime).Ticks;
			
			SetStatus(ticksType, newTicks);
			
			//更新Notification
			CitrusFramework.Singleton<NotificationUtility>.Instance.ResetAllNotification();
			
		}
	}
	
	public void ResetTicks(UserStatus.StatusType ticksType)
	{
		long nowTime = UnbiasedTime.Instance.UtcNow().Ticks;
		SetStatus(ticksType, nowTime);
		CitrusFramework.Singleton<NotificationUtility>.Instance.ResetAllNotification();
	}
	
	public void SetNotificationToggle(long value)
	{
		SetStatus(UserStatus.StatusType.NotificationToggle, value);
	}
	
	public bool GetNotificationToggle()
	{
		long ret = GetStatus(UserStatus.StatusType.NotificationToggle);
		return (ret > 0);
	}
	
	public void SetMusicToggle(long value)
	{
		SetStatus(UserStatus.StatusType.MusicToggle, value);
	}
	
	public bool GetMusicToggle()
	{
		long ret = GetStatus(UserStatus.StatusType.MusicToggle);
		return (ret > 0);
	}
	
	public void SetSoundToggle(long value)
	{
		SetStatus(UserStatus.StatusType.SoundToggle, value);
	}
	
	public bool GetSoundToggle()
	{
		long ret = GetStatus(UserStatus.StatusType.SoundToggle);
		return (ret > 0);
	}
	
	public void SetFacebookReward(long value)
	{
		SetStatus(UserStatus.StatusType.FacebookRewardReceived, value);
	}
	
	public long GetFacebookReward()
	{
		return GetStatus(UserStatus.StatusType.FacebookRewardReceived);
	}

	public void SetStarterPackStatus(long value)
	{
		SetStatus(UserStatus.StatusType.StarterPackReceived, value);
	}
	
	public long GetStarterPackStatus()
	{
		return GetStatus(UserStatus.StatusType.StarterPackReceived);
	}

	public void SetPendingCoin(long value)
	{
		SetStatus(UserStatus.StatusType.PendingCoin, value);
	}

	public long GetPendingCoin()
	{
		return GetStatus(UserStatus.StatusType.PendingCoin);
	}

	public void SetPendingDiamond(long value)
	{
		SetStatus(UserStatus.StatusType.PendingDiamond, value);
	}
	
	public long GetPendingDiamond()
	{
		return GetStatus(UserStatus.StatusType.PendingDiamond);
	}

	//user status
	public int GetCurrentUser()
	{
		return 0;
	}

	protected UserStatus GetCurrentUserSave()
	{
		return UserSave;
	}

	public string GetCurrentUserId()
	{
		return GetCurrentUserSave().Uid;
	}

	public void SetCurrentUserId(string id)
	{
		GetCurrentUserSave().Uid = id;
		GetCurrentUserSave().Save();
		TryToSetUpdateTicks ();
	}
	#endregion

	public void SetDeviceID(string value)
	{
		UserSave.Did = value;
		TryToSetUpdateTicks ();
	}

	public string GetDeviceID()
	{
		return UserSave.Did;
	}

	public string GetCurrentUserFBId()
	{
		return GetCurrentUserSave().FBid;
	}

	public bool UidExsits()
	{
		return !string.IsNullOrEmpty (GetCurrentUserSave ().Uid);
	}

	public bool FBIdExsits()
	{
		return !string.IsNullOrEmpty (GetCurrentUserSave ().FBid);
	}

	public void SetCurrentUserFBId(string id)
	{
		GetCurrentUserSave().FBid = id;
		GetCurrentUserSave().Save();
		TryToSetUpdateTicks ();
	}

	public string GetAdvertiserId()
	{
		return GetCurrentUserSave().AdId;
	}

	public void SetAdvertiserId(string id)
	{
		GetCurrentUserSave().AdId = id;
		GetCurrentUserSave().Save();
	}

	public string GetDataId()
	{
		//如果有data id就回傳
		if (!String.IsNullOrEmpty(GetCurrentUserSave().DataId))
		{
			return GetCurrentUserSave().DataId;
		}

		string id = System.Guid.NewGuid().ToString();
		GetCurrentUserSave().DataId = id;
		GetCurrentUserSave().Save();
		return id;
	}

	public void ResetDataId()
	{
		string id = System.Guid.NewGuid().ToString();
		GetCurrentUserSave().DataId = id;
		GetCurrentUserSave().Save();
	}

	public string GetIconUrl()
	{
		return UserSave.IconUrl;
	}
	
	public void SetIconUrl(string url)
	{
		UserSave.IconUrl = url;
		UserSave.Save ();
	}

	public long GetUpdateTicks()
	{
		return UserSave.Status [(int)UserStatus.StatusType.UpdateTicks];
	}

	public bool TryToSetUpdateTicks()
	{
		return TryToSetUpdateTicks (UnbiasedTime.Instance.Now ().Ticks);
	}

	public bool TryToSetUpdateTicks(long updateTicks)
	{
		if (updateTicks > GetUpdateTicks ())
		{
			UserSave.Status[(int)UserStatus.StatusType.UpdateTicks] = updateTicks;
			return true;
		}
		return false;
	}

	public string GetName()
	{
		return UserSave.Name;
	}

	public void SetName(string n)
	{
		UserSave.Name = n;
		UserSave.Save ();
		TryToSetUpdateTicks ();
	}

	public List<byte> GetIcon()
	{
		return UserSave.Icon;
	}

	public void SetIcon(List<byte> icon)
	{
		UserSave.Icon = icon;
		UserSave.Save ();
		TryToSetUpdateTicks ();
	}

	public void SetIconData(string IconData)
	{
		if (!string.IsNullOrEmpty(IconData))
		{
			SetIcon((MiniJSON.Json.Deserialize(IconData) as List<object>).ConvertAll(b => (byte)(long)b));
		}
	}

	public string GetIconData()
	{
		if (UserSave.Icon.Count == 0)
			return string.Empty;
		return MiniJSON.Json.Serialize (UserSave.Icon);
	}

	public string GetActiveTime()
	{
		return UserSave.ActiveTime;
	}

	public void SetActiveTime(string time)
	{
		UserSave.ActiveTime = time;
		TryToSetUpdateTicks ();
	}

	public string GetVersion()
	{
		return UserSave.Version;
	}
	
	public void SetVersion(string v)
	{
		UserSave.Version = v;
		UserSave.Save ();
	}

	public long GetCurrentDay()
	{
		return GetStatus (UserStatus.StatusType.CurrentDay);
	}

	public long GetCurrentMonth()
	{
		return GetStatus (UserStatus.StatusType.CurrentMonth);
	}

	public long GetCurrentYear()
	{
		return GetStatus (UserStatus.StatusType.CurrentYear);
	}

	public bool IsANewDay()
	{
		DateTime now = UnbiasedTime.Instance.Now ();
		return GetCurrentDay () != now.Day || GetCurrentMonth() != now.Month || GetCurrentYear() != now.Year;
	}

	public void UpdateCurrentDay()
	{
		DateTime now = UnbiasedTime.Instance.Now ();
		SetStatus (UserStatus.StatusType.CurrentDay, now.Day);
		SetStatus (UserStatus.StatusType.CurrentMonth, now.Month);
		SetStatus (UserStatus.StatusType.CurrentYear, now.Year);
		CitrusEventManager.instance.Raise<MapAdsUpdateEvent>(new MapAdsUpdateEvent());
	}

	public void UpdateStatusHistory()
	{
		// Starterpack Status
		SetStarterPackPopupStatus (0);
		
		// PlusFiveAd Status
		SetFreeSkinAdCount (0);
		SetPlusFiveAdCount(0);

		// Map Ad Status
		SetMapAdCount(0);

		// Feedback and Daily Form Status
		SetFeedbackDaily (0);

		// Free Stamina Status
		SetFreeStaminaCount (0);

		// Amount of skins that user used last 24 hours;
		SetSkinUses (0);

		// Free Claw Status
		SetFreeClawCount (0);

		// Claw Popup Status
		SetClawMachinePopup (0);

        // Achievement
        ResetNeededAchievements();

		// Refresh login status
		CheckLogin ();
    }

    void ResetNeededAchievements()
    {
        var achievements = GameAchievementManager.Instance.AchievementDic;
        for (int i = 0; i < achievements.Count; ++i)
        {
            var achieve = achievements[i] as GameDataAchievement;
            if (achieve.Achievement.Type == 1)
            {
                SetAchievement(i, -1);
            }
        }
    }

	public void ProcessFacebookReward()
	{
		// Mark user as received message
		Instance.SetFacebookReward(1);
	}

	//回饋問卷

	public void SetFeedback(long value)
	{
		SetStatus (UserStatus.StatusType.FeedbackTimes, value);
	}
	
	public long GetFeedback()
	{
		return GetStatus (UserStatus.StatusType.FeedbackTimes);
	}

	public void SetStarterPackPopupStatus(long value)
	{
		SetStatus (UserStatus.StatusType.StarterPackPopup, value);
	}
	
	public long GetStarterPackPopupStatus()
	{
		return GetStatus (UserStatus.StatusType.StarterPackPopup);
	}

	public void SetStarterPackPopupCount(long value)
	{
		SetStatus (UserStatus.StatusType.StarterPackPopupCount, value);
	}
	
	public long GetStarterPackPopupCount()
	{
		return GetStatus (UserStatus.StatusType.StarterPackPopupCount);
	}

	public void SetFeedbackDaily(long value)
	{
		SetStatus (UserStatus.StatusType.FeedbackTimesDaily, value);
	}
	
	public long GetFeedbackDaily()
	{
		return GetStatus (UserStatus.StatusType.FeedbackTimesDaily);
	}

	public void SetFreeStaminaCount(long value)
	{
		SetStatus (UserStatus.StatusType.FreeStaminaCount, value);
	}
	
	public long GetFreeStaminaCount()
	{
		return GetStatus (UserStatus.StatusType.FreeStaminaCount);
	}

	public void SetFreeStaminaTicks(long value)
	{
		SetStatus (UserStatus.StatusType.FreeStaminaTicks, value);
	}
	
	public long GetFreeStaminaTicks()
	{
		return GetStatus (UserStatus.StatusType.FreeStaminaTicks);
	}

	protected void SetSessionCount(long value)
	{
		SetStatus (UserStatus.StatusType.SessionCount, value);
	}

	public long GetSessionCount()
	{
		return GetStatus (UserStatus.StatusType.SessionCount);
	}

	protected void SetRegisterDate(long value)
	{
		SetStatus (UserStatus.StatusType.RegisterDate, value);
	}

	public long GetRegisterDate()
	{
		return GetStatus (UserStatus.StatusType.RegisterDate);
	}

	public void SetABTestId(long value)
	{
		SetStatus (UserStatus.StatusType.ABTestId, value);
	}

	public long GetABTestId()
	{
		return GetStatus (UserStatus.StatusType.ABTestId);
	}

	public void SetRatingMaxLevel(long value)
	{
		SetStatus (UserStatus.StatusType.RatingMaxLevel, value);
	}

	public long GetRatingMaxLevel()
	{
		return GetStatus (UserStatus.StatusType.RatingMaxLevel);
	}

	public void SetRatingTime(long value)
	{
		SetStatus (UserStatus.StatusType.RatingTime, value);
	}
	
	public long GetRatingTime()
	{
		return GetStatus (UserStatus.StatusType.RatingTime);
	}

	public void SetRatingReward(long value)
	{
		SetStatus (UserStatus.StatusType.RatingReward, value);
	}

	public long GetRatingReward()
	{
		return GetStatus (UserStatus.StatusType.RatingReward);
	}

	public long GetLastUsedCharId()
	{
		return GetStatus(UserStatus.StatusType.LastUsedCharId);
	}

	public void SetLastUsedCharId(long value)
	{
		SetStatus(UserStatus.StatusType.LastUsedCharId, value);
	}

	public long GetLastUsedOwnedCharId()
	{
		return GetStatus(UserStatus.StatusType.LastUsedOwnedCharId);
	}
	
	public void SetLastUsedOwnedCharId(long value)
	{
		SetStatus(UserStatus.StatusType.LastUsedOwnedCharId, value);
	}

	public void RefreshStatus()
	{
		// List in uds
		var achievesize = GameAchievementManager.Instance.AchievementDic.Count;
		while (GetAchievements().Count < achievesize)
		{
			UserSave.Achievements.Add(-1);
		}
        var comicsize = GameComicManager.Instance.ComicDic.Count;
        while (GetComics().Count < comicsize)
        {
            UserSave.Comics.Add(-1);
        }
        var unlocksize = GameSkillManager.Instance.GetPetCount();
        while (GetUnlocks().Count < unlocksize)
        {
            UserSave.Unlocks.Add(0);
        }
        var tutorsize = GameTutorialManager.Instance.GetChapterMax();
        while (GetTutorials().Count < tutorsize)
        {
            UserSave.Tutors.Add(-1);
        }
		UserSave.Save();
	}
    
}
