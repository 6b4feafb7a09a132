using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using CitrusFramework;

/// <summary>
/// Claw machine screen. A free claw (after a rewarded video, a few a day) or a paid claw (diamonds)
/// draws a reward from GameLottoryManager; the scene then shows it (crBigClaw for a new skin,
/// crSmallClaw otherwise), and ResetLottoryEvent frees the buttons again. The first claw of the
/// tutorial is free without a video.
/// </summary>
public class UILottory : MonoBehaviour
{
    // Item type of a character skin (UIRewardItem shows type 6 as a character).
    public const int SkinItemType = (int)GameItem.Type.MachineSkin;

    [SerializeField] Button freeBtn;
    [SerializeField] Button paidBtn;
    [SerializeField] Text freeLeft;
    [SerializeField] Text paidPriceText;
    [SerializeField] int paidPrice = 30;

    private bool mClawing = false;

    void OnEnable()
    {
        CitrusEventManager.instance.AddListener<ClawMachineVideoEvent>(OnClawMachineVideoEvent, false);
        CitrusEventManager.instance.AddListener<ResetLottoryEvent>(OnResetLottoryEvent, false);
        UpdateButtons();

        // A claw stopped before its reward was shown (its items are already given) is finished
        // now from the stored id.
        int unfinished = UserStatusManager.Instance.GetUnfinishedClawRewardId();
        if (!mClawing && unfinished >= 0 && GameLottoryManager.Instance.LottoryDic.ContainsKey(unfinished))
        {
            GameDataLottory reward = GameLottoryManager.Instance.LottoryDic[unfinished] as GameDataLottory;
            GameDataItem item = reward.RewardContent.Count > 0 ? GameItemManager.Instance.GetItem(reward.RewardContent[0]) : null;
            PlayResult(item != null && item.Type == SkinItemType);
        }
    }

    void OnDisable()
    {
        CitrusEventManager.instance.RemoveListener<ClawMachineVideoEvent>(OnClawMachineVideoEvent);
        CitrusEventManager.instance.RemoveListener<ResetLottoryEvent>(OnResetLottoryEvent);
    }

    /// <summary>
    /// True until the tutorial's claw has been used.
    /// </summary>
    public bool IsInTutor()
    {
        return UserStatusManager.Instance.GetTutorLottoryUsed() == 0;
    }

    void UpdateButtons()
    {
        bool bTutor = IsInTutor();
        if (freeBtn != null)
            freeBtn.interactable = !mClawing && (bTutor || GameLottoryManager.HaveFreeClawChance());
        if (paidBtn != null)
            paidBtn.interactable = !mClawing && !bTutor;
        if (freeLeft != null)
            freeLeft.text = Mathf.Max(0, GameLottoryManager.ClawMachineLeft()).ToString();
        if (paidPriceText != null)
            paidPriceText.text = paidPrice.ToString();
    }

    public void PlayFree()
    {
        if (mClawing)
            return;
        if (IsInTutor())
        {
            UserStatusManager.Instance.SetTutorLottoryUsed(1);
            Claw(GameLottoryManager.LottoryType.Free);
            return;
        }
        if (!GameLottoryManager.HaveFreeClawChance())
        {
            CitrusEventManager.instance.Raise(new ShowMessageEvent("Internet_Unconnect_Des"));
            return;
        }
        Singleton<AdsUtility>.Instance.ShowRewarded(AdsUtility.AdLocation.ClawMachine);
    }

    public void PlayPaid()
    {
        if (mClawing)
            return;
        if (!UserItemManager.Instance.TryRemoveItem(UserItemManager.diamondId, paidPrice))
        {
            UserStatusManager.currentDiamondStatus = UserStatusManager.DiamondStatus.buy_gems;
            CitrusEventManager.instance.Raise(new ShowDiamondEvent(false));
            return;
        }
        Claw(GameLottoryManager.LottoryType.Paid);
    }

    public void Close()
    {
        if (!mClawing)
            UnityScene.GetCurrentSceneWithCommonPopups().ShowLottoryView(false);
    }

    public void ShowPreview()
    {
        UnityScene.GetCurrentSceneWithCommonPopups().ShowLottoryPreviewView();
    }

    void OnClawMachineVideoEvent(ClawMachineVideoEvent e)
    {
        UserStatusManager.Instance.SetFreeClawCount(UserStatusManager.Instance.GetFreeClawCount() + 1);
        UserStatusManager.Instance.SetClawMachineTicks(UnbiasedTime.Instance.Now().Ticks);
        Claw(GameLottoryManager.LottoryType.Free);
    }

    void OnResetLottoryEvent(ResetLottoryEvent e)
    {
        mClawing = false;
        UpdateButtons();
    }

    /// <summary>
    /// Grants the reward at once and stores it as unfinished, so the scene's claw coroutine can
    /// show it. Skins already owned turn into skin coins (item 5), shown as a duplicate exchange.
    /// </summary>
    void Claw(GameLottoryManager.LottoryType type)
    {
        GameDataLottory reward = GameLottoryManager.Instance.StartLottory(type);
        if (reward == null)
            return;

        bool bNewSkin = false;
        int exchange = 0;
        int exchangeType = 0;
        for (int i = 0; i < reward.RewardContent.Count; i++)
        {
            int itemId = reward.RewardContent[i];
            int count = i < reward.RewardNumber.Count ? reward.RewardNumber[i] : 1;
            GameDataItem item = GameItemManager.Instance.GetItem(itemId);
            if (i == 0 && item != null && item.Type == SkinItemType && !GameSkillManager.Instance.AllyAvailable(item.Value))
                bNewSkin = true;

            int typeId;
            int sell = UserItemManager.Instance.TryToExchangeOrAdd(itemId, count, out typeId);
            if (sell > 0)
            {
                exchange += sell;
                exchangeType = typeId;
            }
        }
        if (exchange > 0)
        {
            UserItemManager.Instance.AddItem(UserItemManager.skinCoinId, exchange);
            UserStatusManager.Instance.SetDuplicateItemExchange(exchange);
            UserStatusManager.Instance.SetDuplicateItemType(exchangeType);
        }
        UserStatusManager.Instance.SetUnfinishedClawRewardId(reward.Id);

        CitrusEventManager.instance.Raise(new ResourceUpdateEvent());
        Singleton<NetworkHost>.Instance.UploadAllUserData(false);
        PlayResult(bNewSkin);
    }

    // The scene shows the stored claw reward; ResetLottoryEvent frees the buttons after.
    void PlayResult(bool bNewSkin)
    {
        mClawing = true;
        UpdateButtons();
        UnitySceneWithCommonPopups scene = UnityScene.GetCurrentSceneWithCommonPopups();
        scene.StartCoroutine(bNewSkin ? scene.crBigClaw() : scene.crSmallClaw());
    }
}
