using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using CitrusFramework;
using I2.Loc;

/// <summary>
/// Pooled message box: a localized message, a list of rewards with an optional tip, or one claw
/// machine reward. OK closes it back to the pool; HaveMessage is true until then.
/// </summary>
public class UICommonPopup : UIMoveAnimationView
{
    [SerializeField] Text messageText;
    [SerializeField] GameObject rewardGroup;
    [SerializeField] Transform rewardGrid;
    [SerializeField] UIRewardItem rewardItemPrefab;
    [SerializeField] Text tipText;
    // I2 keys of the reward tips; tip 0 is none.
    [SerializeField] List<string> tipKeys;

    private bool mOpen = false;

    /// <summary>
    /// message is an I2 key; extra, when given, follows the text.
    /// </summary>
    public void ShowText(string message, string extra)
    {
        string text = ScriptLocalization.Get(message);
        if (!string.IsNullOrEmpty(extra))
            text += " " + extra;
        SetMessage(text);
        SetRewards(null, null);
        SetTip(0);
        Open();
    }

    public void ShowReward(List<int> ids, List<int> counts, int tipIndex)
    {
        SetMessage(string.Empty);
        SetRewards(ids, counts);
        SetTip(tipIndex);
        Open();
    }

    public void ShowLottoryReward(GameDataLottory reward)
    {
        SetMessage(ScriptLocalization.Get(reward.RewardDesc));
        SetRewards(reward.RewardContent, reward.RewardNumber);
        SetTip(0);
        Open();
    }

    public void OK()
    {
        if (!mOpen)
            return;
        mOpen = false;
        CommonPopupClose();
    }

    // A popup already open only changes its content.
    void Open()
    {
        if (mOpen)
            return;
        mOpen = true;
        CommonPopupShow(false);
    }

    void SetMessage(string text)
    {
        if (messageText == null)
            return;
        messageText.gameObject.SetActive(!string.IsNullOrEmpty(text));
        messageText.text = text;
    }

    /// <summary>
    /// Rows are reused by index and created when short; extra rows are hidden.
    /// </summary>
    void SetRewards(List<int> ids, List<int> counts)
    {
        int n = ids == null ? 0 : ids.Count;
        if (rewardGroup != null)
            rewardGroup.SetActive(n > 0);
        if (rewardGrid == null)
            return;

        for (int i = 0; i < n; i++)
        {
            UIRewardItem item;
            if (i < rewardGrid.childCount)
            {
                item = rewardGrid.GetChild(i).GetComponent<UIRewardItem>();
            }
            else
            {
                item = Instantiate(rewardItemPrefab);
                TransformUtility.SetParent(item.transform, rewardGrid, false);
            }
            item.gameObject.SetActive(true);
            item.UpdateInformation(ids[i], counts != null && i < counts.Count ? counts[i] : 1);
        }
        for (int i = n; i < rewardGrid.childCount; i++)
            rewardGrid.GetChild(i).gameObject.SetActive(false);
    }

    void SetTip(int tipIndex)
    {
        if (tipText == null)
            return;
        bool bShow = tipIndex > 0 && tipKeys != null && tipIndex < tipKeys.Count;
        tipText.gameObject.SetActive(bShow);
        if (bShow)
            tipText.text = ScriptLocalization.Get(tipKeys[tipIndex]);
    }
}
