/*
 * Runs the free-character popup that offers a rewarded video. WatchVideo starts the ad and records
 * one more watch and its time. The popup closes when a video or skip event arrives, or when the
 * app resumes while it is active and AdsUtility reports no rewarded result. The bClose flag limits
 * each show to one real close and one FreeSkinViewCloseEvent.
 */
using UnityEngine;
using UnityEngine.UI;
using CitrusFramework;

public class FreeSkinViewCloseEvent : CitrusGameEvent
{

}

public class FreeSkinVideoSkipEvent : CitrusGameEvent
{

}

public class UIFreeSkinView : UIMoveAnimationView
{
    /// <summary>
    /// CommonPopupShow clears this and the first CommonPopupClose sets it. The event, skip and
    /// resume paths can all ask to close in the same show, but only the first request runs.
    /// </summary>
    bool bClose;

    void Start()
    {

    }

    void Update()
    {
    }

    public override void CommonPopupShow(bool bNoFade = false)
    {
        base.CommonPopupShow(bNoFade);

        bClose = false;
    }


	void OnEnable()
	{
		// The listeners exist only while the view is enabled, so a disabled popup ignores video
		// results.
		CitrusEventManager.instance.AddListener<FreeSkinVideoEvent>(OnFreeSkinVideoEvent);
        CitrusEventManager.instance.AddListener<FreeSkinVideoSkipEvent>(OnFreeSkinVideoSkipEvent);
	}

	void OnDisable()
	{
		CitrusEventManager.instance.RemoveListener<FreeSkinVideoEvent>(OnFreeSkinVideoEvent);
        CitrusEventManager.instance.RemoveListener<FreeSkinVideoSkipEvent>(OnFreeSkinVideoSkipEvent);
	}

    public void WatchVideo()
    {
        ToggleButtonActive(false);

        Singleton<AdsUtility>.Instance.ShowRewarded(AdsUtility.AdLocation.FreeCharacter);

        // The watch count is read, incremented and written back, so a stored 2 becomes 3. The
        // watch time is stored as UnbiasedTime ticks.
        int FreeSkinAdCount = UserStatusManager.Instance.GetFreeSkinAdCount();
        FreeSkinAdCount++;
        UserStatusManager.Instance.SetFreeSkinAdCount(FreeSkinAdCount);

        long AdTicks = UnbiasedTime.Instance.Now().Ticks;
        UserStatusManager.Instance.SetFreeSkinAdTicks(AdTicks);
    }

    public override void CommonPopupClose()
    {
        if (!bClose)
        {
            bClose = true;
            base.CommonPopupClose();
            CitrusEventManager.instance.Raise(new FreeSkinViewCloseEvent());
        }
    }

	void OnFreeSkinVideoEvent(FreeSkinVideoEvent e)
	{
        CommonPopupClose();
    }

    void OnApplicationPause(bool pauseStatus)
    {
        // Only resume (pauseStatus false) is handled. If the pooled object is still active and
        // HaveRewarded returns false, the popup closes. Otherwise ToggleButtonActive(true) undoes
        // the call made in WatchVideo.
        if (!pauseStatus)
        {
            if (PoolBoss.IsActive(this.gameObject) && !Singleton<AdsUtility>.Instance.HaveRewarded())
            {
                CommonPopupClose();
            }
            else
            {
                ToggleButtonActive(true);
            }
        }
    }

    void OnFreeSkinVideoSkipEvent(FreeSkinVideoSkipEvent e)
    {
        CommonPopupClose();
    }
}
