/*
 * Gives extra moves when the moves run out. Show writes diamondPrice into the price text, and
 * shows the ad group only when a rewarded video is ready. Buying with too few diamonds sets the
 * diamond status to plus_five and opens the diamond view. When that view closes, its
 * DiamondViewPostCloseEvent calls TryToPurchase again. A video goes through AdsUtility and comes
 * back as PlusFiveVideoEvent, which adds the moves.
 */
using UnityEngine;
using UnityEngine.UI;
using CitrusFramework;

/// <summary>
/// Offered when the moves run out: five more moves for diamonds or a rewarded video, or give up
/// and lose the level.
/// </summary>
public class UIPlusStepView : UIMoveAnimationView
{
    public const int PlusSteps = 5;

    [SerializeField] Text price;
    [SerializeField] GameObject adGroup;
    // Diamonds for five moves.
    [SerializeField] int diamondPrice = 9;

    /// <summary>
    /// The listeners exist only while the view is enabled, so a finished video or a closed diamond
    /// view adds no moves through this view while it is hidden.
    /// </summary>
    void OnEnable()
    {
        CitrusEventManager.instance.AddListener<PlusFiveVideoEvent>(OnPlusFiveVideoEvent, false);
        CitrusEventManager.instance.AddListener<DiamondViewPostCloseEvent>(OnDiamondViewPostCloseEvent, false);
    }

    void OnDisable()
    {
        CitrusEventManager.instance.RemoveListener<PlusFiveVideoEvent>(OnPlusFiveVideoEvent);
        CitrusEventManager.instance.RemoveListener<DiamondViewPostCloseEvent>(OnDiamondViewPostCloseEvent);
    }

    public override void Show()
    {
        base.Show();
        if (price != null)
            price.text = diamondPrice.ToString();
        if (adGroup != null)
            adGroup.SetActive(Singleton<AdsUtility>.Instance.HaveRewarded());
    }

    public void BuySteps()
    {
        if (!TryToPurchase())
        {
            // Too few diamonds: the diamond view opens, and its close retries the purchase.
            UserStatusManager.currentDiamondStatus = UserStatusManager.DiamondStatus.plus_five;
            CitrusEventManager.instance.Raise(new ShowDiamondEvent(false));
        }
    }

    bool TryToPurchase()
    {
        // The diamonds are taken first. The UI refresh, the upload and the added moves follow only
        // when that succeeds.
        if (!UserItemManager.Instance.TryRemoveItem(UserItemManager.diamondId, diamondPrice))
            return false;
        CitrusEventManager.instance.Raise(new ResourceUpdateEvent());
        Singleton<NetworkHost>.Instance.UploadAllUserData(false);
        AddSteps();
        return true;
    }

    public void WatchAd()
    {
        if (!Singleton<AdsUtility>.Instance.HaveRewarded())
        {
            CitrusEventManager.instance.Raise(new ShowMessageEvent("Internet_Unconnect_Des"));
            return;
        }
        // The ad count and time are stored before the video plays, so they count the attempt
        // whatever the video's outcome.
        UserStatusManager.Instance.SetPlusFiveAdCount(UserStatusManager.Instance.GetPlusFiveAdCount() + 1);
        UserStatusManager.Instance.SetPlusFiveAdTicks(System.DateTime.Now.Ticks);
        Singleton<AdsUtility>.Instance.ShowRewarded(AdsUtility.AdLocation.PlusFive);
    }

    /// <summary>
    /// Gives up: the level is lost and the fail page follows.
    /// </summary>
    public void GiveUp()
    {
        Close();
        Singleton<BIUtility>.Instance.FailGame(BIUtility.GameFailType.MoveLimitFail, GameLevelManager.Instance.HaveUseSkin);
        GameMain.Instance.State = GameMain.GameState.GameOver;
    }

    void AddSteps()
    {
        Close();
        // The moves go in as -PlusSteps (-5). The state goes back to Running only after the moves
        // and UsePlusFive.
        GameMain.Instance.AddMoveStep(-PlusSteps);
        GameMain.Instance.UsePlusFive();
        GameMain.Instance.State = GameMain.GameState.Running;
    }

    void OnPlusFiveVideoEvent(PlusFiveVideoEvent e)
    {
        AddSteps();
    }

    void OnDiamondViewPostCloseEvent(DiamondViewPostCloseEvent e)
    {
        TryToPurchase();
    }
}
