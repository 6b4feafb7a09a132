/*
 * Popup for restoring lives: pay a flat diamond price for a full refill, watch a rewarded ad, or
 * ask friends through Facebook. Price and life cap are read once in Awake. A purchase that fails
 * for lack of diamonds opens the diamond view and sets bWaitDiamondView, so that view's close
 * event retries the purchase. A successful purchase updates resources, closes the popup, uploads
 * user data and, on the main menu, flags the top bar to play its refill effect. Ad availability is
 * checked each time the popup is enabled.
 */
using UnityEngine;
using UnityEngine.UI;
using CitrusFramework;
using System;
using Facebook.Unity;

public class UIRestoreLifeView : UIMoveAnimationView
{
    public Text price;

    private int singlePrice;
    private int limit;
    // Set while the diamond view is open for this popup's refill.
    private bool bWaitDiamondView;

    public GameObject adGroup;
    public GameObject particleGroup;

    void Awake()
    {
        // Read only once, so later value changes are not seen by this popup.
        singlePrice = GameValueManager.Instance.GetValue((int)GameValueManager.ValueID.StaminaRefillPrice).Value;
        limit = GameValueManager.Instance.GetValue((int)GameValueManager.ValueID.StaminaLimit).Value;
        price.text = singlePrice.ToString();
    }

    void OnEnable()
    {
        CitrusEventManager.instance.AddListener<DiamondViewPostCloseEvent>(OnDiamondViewPostCloseEvent, false);
        CitrusEventManager.instance.AddListener<AdRestoreLifeFinishEvent>(OnAdRestoreLifeFinishEvent, false);

        // Computed only on enable; the ad group does not update while the popup stays open.
        adGroup.SetActive(CanWatchAd());
    }

    void OnDisable()
    {
        CitrusEventManager.instance.RemoveListener<DiamondViewPostCloseEvent>(OnDiamondViewPostCloseEvent);
        CitrusEventManager.instance.RemoveListener<AdRestoreLifeFinishEvent>(OnAdRestoreLifeFinishEvent);
    }

    void OnDiamondViewPostCloseEvent(DiamondViewPostCloseEvent e)
    {
        // Fires when the diamond view closes and retries the purchase, only when this popup opened
        // it and lives are still short. If the balance is still short, the result is ignored and
        // nothing else happens.
        if (bWaitDiamondView && UserItemManager.Instance.GetCount(UserItemManager.staminaId) < limit)
            TryToPurchase();
        bWaitDiamondView = false;
    }

    void OnAdRestoreLifeFinishEvent(AdRestoreLifeFinishEvent e)
    {
        // A finished ad reward closes the popup.
        Close();
    }

    public void PostEnter()
    {
        particleGroup.SetActive(true);
    }

    public override void Close()
    {
        particleGroup.SetActive(false);
        CommonPopupClose();
    }

    public override void PostClose()
    {
        base.PostClose();
    }

    public void RequestLife()
    {
        int count = UserItemManager.Instance.GetCount(UserItemManager.staminaId);

        // Full lives show a message; a logged-in Facebook user gets the ask-for-lives flow;
        // otherwise a Facebook login starts with AskForStamina as its place.
        if (count >= limit)
        {
            CitrusEventManager.instance.Raise(new ShowMessageEvent("Heart_Full_Des", null));
        }
        else if (FB.IsLoggedIn)
        {
            CitrusEventManager.instance.Raise(new ShowAskForStaminaEvent());
        }
        else
        {
            Singleton<NetworkHost>.Instance.LoginWithFB(FacebookLogInPlace.AskForStamina, -1);
        }
    }

    public void SendLife()
    {
    }

    public void PurchaseLife()
    {
        int count = UserItemManager.Instance.GetCount(UserItemManager.staminaId);

        if (count >= limit)
        {
            CitrusEventManager.instance.Raise(new ShowMessageEvent("Heart_Full_Des", null));
            return;
        }

        PurchaseLifeWithConfirmation();
    }

    private void PurchaseLifeWithConfirmation()
    {
        int count = UserItemManager.Instance.GetCount(UserItemManager.staminaId);

        // The cap is checked again here, as in PurchaseLife.
        if (count >= limit)
        {
            CitrusEventManager.instance.Raise(new ShowMessageEvent("Heart_Full_Des", null));
            return;
        }

        // The flag is set before ShowDiamondEvent is raised, so OnDiamondViewPostCloseEvent knows
        // this popup is waiting.
        if (!TryToPurchase())
        {
            bWaitDiamondView = true;
            UserStatusManager.currentDiamondStatus = UserStatusManager.DiamondStatus.refill_lives;
            CitrusEventManager.instance.Raise(new ShowDiamondEvent(false));
        }
    }

    private bool TryToPurchase()
    {
        int count = UserItemManager.Instance.GetCount(UserItemManager.staminaId);
        if (UserItemManager.Instance.TryRemoveItem(UserItemManager.diamondId, singlePrice))
        {
            // Adds exactly the shortfall for the flat price: with a limit of 5 and 2 lives, 3 are
            // added.
            UserItemManager.Instance.TryToAddStamina(limit - count);
            Singleton<GameSoundManager>.Instance.Play(Singleton<GameSoundManager>.Instance.fillLifeSound, 0.1f, true);
            CitrusEventManager.instance.Raise(new ResourceUpdateEvent());
            Singleton<BIUtility>.Instance.FillStamina(singlePrice);
            Close();
            CitrusEventManager.instance.Raise(new ConfirmationCloseEvent());

            Singleton<NetworkHost>.Instance.UploadAllUserData(false);

            if (UnityScene.GetCurrentScene().CurrentSceneType == UnityScene.SceneType.GameMainMenu)
            {
                // UIResourceTopMenu reads and clears this flag when it handles RefillLifeEvent.
                GameMenuMain.Instance.mapHud.topMenu.bWillShowEffect = true;
            }

            return true;
        }
        else
        {
            return false;
        }
    }

    public void WatchAd()
    {
        int count = UserItemManager.Instance.GetCount(UserItemManager.staminaId);
        if (Singleton<AdsUtility>.Instance.HaveRewarded() == false)
        {
            CitrusEventManager.instance.Raise(new ShowMessageEvent("Internet_Unconnect_Des", null));
            return;
        }

        // Count and timestamp are stored before the ad is shown; CanWatchAd reads both.
        UserStatusManager.Instance.SetFreeStaminaCount(UserStatusManager.Instance.GetFreeStaminaCount() + 1);
        UserStatusManager.Instance.SetFreeStaminaTicks(System.DateTime.Now.Ticks);
        Singleton<AdsUtility>.Instance.ShowRewarded(AdsUtility.AdLocation.AddStamina);
        Singleton<GameSoundManager>.Instance.Play(Singleton<GameSoundManager>.Instance.defaultButtonSound, 0.1f, true);

        // Buttons stay disabled for 5 seconds, then the timer turns them back on.
        ToggleButtonActive(false);
        UnityTimer.Start(this, 5.0f, () =>
        {
            ToggleButtonActive(true);
        });
    }

    private bool CanWatchAd()
    {
        int count = UserItemManager.Instance.GetCount(UserItemManager.staminaId);
        int limitCount = GameValueManager.Instance.GetValue((int)GameValueManager.ValueID.AdLivesPerDay).Value;
        int intervalMinute = GameValueManager.Instance.GetValue((int)GameValueManager.ValueID.AdLivesIntervalMinutes).Value;

        if (Singleton<AdsUtility>.Instance.HaveRewarded() == false)
        {
            return false;
        }

        if (count >= limit)
        {
            return false;
        }

        // Reaching the AdLivesPerDay value blocks further ads.
        if (UserStatusManager.Instance.GetFreeStaminaCount() >= limitCount)
        {
            return false;
        }

        // The stored value is DateTime.Now ticks, and MinValue has zero ticks, so this rebuilds
        // the last ad time plus the interval. With a 30-minute interval and a last ad at 10:00,
        // ads are blocked until 10:30.
        DateTime saveTime = DateTime.MinValue;
        saveTime = saveTime.AddTicks(UserStatusManager.Instance.GetFreeStaminaTicks()).AddMinutes(intervalMinute);
        if (saveTime.CompareTo(System.DateTime.Now) > 0)
        {
            return false;
        }

        return true;
    }

    public void RestoreLifePostClose()
    {
        // Raises the event first, then, on the main menu, resumes the main menu's post-close
        // processing.
        CitrusEventManager.instance.Raise(new RestoreLifePostCloseEvent());

        if (UnityScene.GetCurrentScene().CurrentSceneType == UnityScene.SceneType.GameMainMenu)
        {
            GameMenuMain.Instance.StartCoroutine(GameMenuMain.Instance.crProcessWindowPostClose(false));
        }
    }
}
