/*
 * Scene base with no-op popup hooks for subclasses to override, plus coroutines that run the claw
 * lottery reward flow. Each flow reads the pending reward id from user status, looks it up in the
 * lottery table, shows popups, and polls HaveMessage, HaveChestView or HaveSkinCollection each
 * frame until they close. It then pays duplicates out as skin coins and clears the pending reward
 * and duplicate state. The default Have methods return false, so without overrides every wait ends
 * at once.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using CitrusFramework;

public class UnitySceneWithCommonPopups : UnityScene
{
    public UnitySceneWithCommonPopups()
    {
    }

	#region Virtual Functions
	//! Check if message(s) are available to be shown
	public virtual bool HaveMessage()
	{
		return false;
	}

    public virtual GameObject ShowChestView()
    {
        return null;
    }
    public virtual bool HaveChestView()
    {
        return false;
    }

    //! Popup Skin collection view
    public virtual void ShowSkinCollection(int id)
    {

    }

    //! Check if skin collection view is up
    public virtual bool HaveSkinCollection()
    {
        return false;
    }

    //! Popup rewards
    public virtual void ShowRewards(List<int> Items, List<int> Count, int tipIndex=0)
    {
    }

    //! Show Lottory
    public virtual void ShowLottoryView(bool bShow)
    {
    }

    public virtual void ShowLottoryPreviewView()
    {
    }

    public virtual void ShowLottoryReward(GameDataLottory reward)
    {
    }
    #endregion
    #region Common coroutine functions
    public IEnumerator crBigClaw()
    {
        yield return new WaitForSeconds(0.2f);
        int rewardId = UserStatusManager.Instance.GetUnfinishedClawRewardId();
        // Needs a pending claw reward id that exists in LottoryDic; only the first entry of
        // RewardContent is used, as the item whose value is the skin id.
        GameDataLottory lottoryReward = GameLottoryManager.Instance.LottoryDic[rewardId] as GameDataLottory;

        yield return StartCoroutine(crProcessSkinGain(GameItemManager.Instance.GetItem(lottoryReward.RewardContent[0]).Value));
        ResetLottory();
        GameTutorialMain.Instance.CheckIsDeleyDone(7);
    }

    public IEnumerator crSmallClaw()
    {
        yield return new WaitForSeconds(0.2f);
        int claw = UserStatusManager.Instance.GetUnfinishedClawRewardId();
        GameDataLottory lottoryReward = GameLottoryManager.Instance.LottoryDic[claw] as GameDataLottory;

        ShowRewards(lottoryReward.RewardContent, lottoryReward.RewardNumber, 0);

        // Reward type 5 plays the large package sound; every other type plays the small one.
        if (lottoryReward.RewardType == 5)
            GameSoundManager.Instance.Play(GameSoundManager.Instance.lottoryPackageLarge);
        else
            GameSoundManager.Instance.Play(GameSoundManager.Instance.lottoryPackageSmall);

        // Polls once per frame until the reward popup is gone, so duplicate handling starts only
        // after it closes.
        while (HaveMessage() )
        {
            yield return null;
        }

        yield return StartCoroutine(crProcessDuplicate());
        ResetLottory();
        GameTutorialMain.Instance.CheckIsDeleyDone(7);
    }

    private IEnumerator crProcessDuplicate()
    {
        yield return new WaitForSeconds(0.2f);
        // A positive duplicate count is shown as that many skin coins, with the stored duplicate
        // type passed as the tip index; ResetDuplicate runs in either case.
        int duplicateCount = UserStatusManager.Instance.GetDuplicateItemExchange();
        if (duplicateCount > 0)
        {
            List<int> items = new List<int>();
            List<int> counts = new List<int>();

            items.Add(UserItemManager.skinCoinId);
            counts.Add(duplicateCount);
            ShowRewards(items,counts,UserStatusManager.Instance.GetDuplicateItemType());
            while (HaveMessage())
            {
                yield return null;
            }
        }
        ResetDuplicate();
    }
	#endregion

    public IEnumerator crProcessSkinGain(int skinId)
    {

        // Runs in order: chest view, then skin collection, then duplicates, each step waiting for
        // the previous popup to close.
        ShowChestView();
        while (HaveChestView())
        {
            yield return null;
        }  

        ShowSkinCollection(skinId);
        while (HaveSkinCollection())
        {
            yield return null;
        }

        yield return StartCoroutine(crProcessDuplicate());

    }

    public void ResetDuplicate()
    {
        UserStatusManager.Instance.SetDuplicateItemExchange(0);
        UserStatusManager.Instance.SetDuplicateItemType(0);
    }

    public void ResetLottory()
    {
        // Sets the pending claw reward id to -1 and raises ResetLottoryEvent for its listeners.
        UserStatusManager.Instance.SetUnfinishedClawRewardId(-1);
        CitrusEventManager.instance.Raise(new ResetLottoryEvent());
    }
}
