/*
 * Wraps rewarded-video and interstitial ads from the Google Mobile Ads plugin in a persistent
 * singleton, and also starts the AppLovin and Vungle SDKs. ShowRewarded stores which game feature
 * asked for a video. The ad's callbacks then use that stored location to label analytics and to
 * choose which reward event to raise once the ad closes. The open, start, reward and close
 * callbacks share bComplete and startTime to pick the full-reward or early-close path and to
 * report how long the video was watched. Both ad types load again after closing, and retry after a
 * delay when a load fails.
 */
using UnityEngine;
using CitrusFramework;
using GoogleMobileAds.Api;
using System;

public class AdsUtility : Singleton<AdsUtility>
{

	public enum AdLocation : int {
		None = 0,
		AddStamina,
		PlusFive,
		FreeCharacter,
		MapReward,
		ClawMachine,
        FreeBooster
	}

	#region PRIVATE_FIELDS
	/// <summary>
	/// Written by ShowRewarded and read later by the callbacks, so only one rewarded request is
	/// tracked at a time. It is reset to None only when no video was loaded.
	/// </summary>
	private AdLocation location;
	private RewardBasedVideoAd rewardBasedVideo;
	private InterstitialAd interstitialAd;
    private DateTime startTime;
    /// <summary>
    /// Cleared when a video opens and set when the reward callback fires. The close handler reads
    /// it to choose between the reward path and the early-close path.
    /// </summary>
    private bool bComplete;
	#endregion


	#region UNITY_CALLBACKS	
	// Use this for initialization
	void Start() {

		// Keeps the object alive across scene loads, so the ad callbacks registered below still
		// reach a live instance.
		DontDestroyOnLoad (this);

        AppLovin.InitializeSdk();

        Vungle.init ("VUNGLE_ANDROID_APP_ID", "VUNGLE_IOS_APP_ID",string.Empty);

        rewardBasedVideo = RewardBasedVideoAd.Instance;
		RequestRewardBasedVideo();

		// Registering Reward-Based Ad Callbacks
		rewardBasedVideo.OnAdLoaded += HandleRewardBasedVideoLoaded;
		rewardBasedVideo.OnAdFailedToLoad += HandleRewardBasedVideoFailedToLoad;
		rewardBasedVideo.OnAdOpening += HandleRewardBasedVideoOpened;
        rewardBasedVideo.OnAdStarted += HandleRewardBasedVideoStarted;
		rewardBasedVideo.OnAdRewarded += HandleRewardBasedVideoRewarded;
		rewardBasedVideo.OnAdClosed += HandleRewardBasedVideoClosed;
		rewardBasedVideo.OnAdLeavingApplication += HandleRewardBasedVideoLeftApplication;

		SetUpInterstitial ();
	}

	void OnEnable() {
		
	}

	void OnDisable() {
		
	}
	#endregion

	#region PRIVATE_METHODS	
	/// <summary>
	/// Maps the stored location to an analytics label. The final else catches every remaining
	/// value, so both None and FreeBooster yield "free_booster".
	/// </summary>
	private string GetLocationString() {

		if (location == AdLocation.AddStamina) {
			return "energy";
		} else if (location == AdLocation.PlusFive) {
			return "plus_step";
		} else if (location == AdLocation.FreeCharacter) {
			return "fail_pass";
		} else if (location == AdLocation.MapReward) {
			return "map_ad";
		} else if (location == AdLocation.ClawMachine) {
			return "claw_machine";
		} else {
			return "free_booster";
		}
	}

	#endregion

	#region PUBLIC_METHODS
	/// <summary>
	/// The location is stored before Show so the callbacks fired during and after the ad know which
	/// feature asked. When nothing is loaded, a new load is requested and location is reset to
	/// None, so no reward event follows.
	/// </summary>
	public void ShowRewarded(AdLocation adLocation) {
		location = adLocation;

		if (rewardBasedVideo.IsLoaded()) {
            GameSoundManager.Instance.PauseBGM();
            BIUtility.Instance.StartWatchAd(GetLocationString());
			rewardBasedVideo.Show();
		} else {
			//Rewarded Video is not loaded
			GameDebug.Log("There is no rewarded video available");
			RequestRewardBasedVideo();
			location = AdLocation.None;
		}
	}

	public bool HaveRewarded() {
		return rewardBasedVideo.IsLoaded();
	}

	public void ShowInterstitial() {

		if (interstitialAd.IsLoaded ()) {
            GameSoundManager.Instance.PauseBGM();
            interstitialAd.Show ();
            // Stores the show time as local-clock ticks through UserStatusManager.
            var now = System.DateTime.Now;
            UserStatusManager.Instance.SetLastInterstitialTicks(now.Ticks);
            BIUtility.Instance.StartWatchAd("interstitial");
        } else {
			SetUpInterstitial ();
			GameDebug.Log ("Don't have interstitial ad");
		}
	}

	/// <summary>
	/// Runs 0.2 after a close that followed a reward. For stamina, the earn sound plays while count
	/// + 1 stays below the limit; otherwise the fill sound plays. For example, with a limit of 5, a
	/// count of 3 gives 4 &lt; 5 and plays earn, while a count of 4 gives 5 &lt; 5, which is false,
	/// and plays fill.
	/// </summary>
	private void WatchVideoCallBack() {
		//Real reward
		GameDebug.Log("You will get reward! Location is " + location);

		if (location == AdLocation.AddStamina) {

            int count = UserItemManager.Instance.GetCount(UserItemManager.staminaId);
            int limitation = GameValueManager.Instance.GetValue((int)GameValueManager.ValueID.StaminaLimit).Value;

            if (count + 1 < limitation)
            {
                GameSoundManager.Instance.Play(GameSoundManager.Instance.earnLifeSound,0.1f);
            }
            else {
                GameSoundManager.Instance.Play(GameSoundManager.Instance.fillLifeSound, 0.1f);
            }

			UserItemManager.Instance.TryToAddStamina (1);
			CitrusEventManager.instance.Raise(new AdRestoreLifeFinishEvent());
		} else if (location == AdLocation.PlusFive) {
			CitrusEventManager.instance.Raise (new PlusFiveVideoEvent ());
		} else if (location == AdLocation.FreeCharacter) {
			CitrusEventManager.instance.Raise (new FreeSkinVideoEvent ());
		} else if (location == AdLocation.MapReward) {
			CitrusEventManager.instance.Raise (new MapVideoEvent ());
		} else if (location == AdLocation.ClawMachine) {
			CitrusEventManager.instance.Raise(new ClawMachineVideoEvent ());
		} else if (location == AdLocation.FreeBooster) {
			CitrusEventManager.instance.Raise(new FreeBoosterVideoEvent());
		}
	}

	/// <summary>
	/// Only PlusFive and FreeCharacter raise a skip event; any other location only logs.
	/// </summary>
	private void EarlyCloseVideoCallback() {
		GameDebug.Log ("You close the video early! Location is " + location);
		if (location == AdLocation.PlusFive) {
			CitrusEventManager.instance.Raise (new PlusFiveVideoSkipEvent ());
		} else if (location == AdLocation.FreeCharacter) {
			CitrusEventManager.instance.Raise (new FreeSkinVideoSkipEvent ());
		}
	}
    #endregion

    #region MONO_EVENT
    /// <summary>
    /// Forwards the app's pause and resume state to Vungle.
    /// </summary>
    void OnApplicationPause(bool pauseStatus)
    {
        if (pauseStatus)
        {
            Vungle.onPause();
        }
        else {
            Vungle.onResume();
        }
    }
    #endregion

    #region AdMob_VIDEO
    private void HandleRewardBasedVideoLoaded(object sender, EventArgs args)
	{
		//Full Load
		GameDebug.Log ("Admob: Video successfully loaded");
        // Raises MapAdsUpdateEvent so listeners can refresh how they show rewarded-ad
        // availability.
        CitrusEventManager.instance.Raise(new MapAdsUpdateEvent());
	}

	private void HandleRewardBasedVideoFailedToLoad(object sender, AdFailedToLoadEventArgs args)
	{
		//Can't connection;
		GameDebug.Log ("Admob: Video fails to load");
		// Tries loading again after a delay of 1 * 60, in the same UnityTimer unit as the 0.2 and
		// 0.5 delays used on close.
		UnityTimer.Start (this, 1 * 60, (CitrusFramework.Callback)(() => {
			this.RequestRewardBasedVideo ();
		})); 
    }

	private void HandleRewardBasedVideoOpened(object sender, EventArgs args)
	{
		GameDebug.Log ("Admob: Video successfully opened");
        bComplete = false;
	}

    private void HandleRewardBasedVideoStarted(object sender, EventArgs args)
    {
        GameDebug.Log("Admob: Video successfully started");
        // Taken from UnbiasedTime; the reward and close handlers subtract this value to get the
        // seconds watched.
        this.startTime = UnbiasedTime.Instance.Now();
    }

    private void HandleRewardBasedVideoRewarded(object sender, Reward args)
	{
        GameDebug.Log("Admob: Video successfully rewarded");
        //Get Award;
        bComplete = true;

        var now = UnbiasedTime.Instance.Now();
        var span = now - this.startTime;
        // Reports the watch with a last argument of 1. The early-close report in the close handler
        // passes the same arguments except 0 in that position.
        BIUtility.Instance.WatchAd(GetLocationString(), 0, (int)span.TotalSeconds, -1, 1);
    }

	private void HandleRewardBasedVideoClosed(object sender, EventArgs args)
	{
        GameDebug.Log("Admob: Video successfully closed");

        // When the reward callback never fired, the video counts as closed early. Either path is
        // delayed 0.2 before it runs.
        if (!bComplete)
        {
            var now = UnbiasedTime.Instance.Now();
            var span = now - this.startTime;
            BIUtility.Instance.WatchAd(GetLocationString(), 0, (int)span.TotalSeconds, -1, 0);

            UnityTimer.Start(this, 0.2f, (Callback)(() =>
            {
                EarlyCloseVideoCallback();
            })); 
        }
        else {
			UnityTimer.Start (this, 0.2f, (Callback)(() => {
                this.WatchVideoCallBack();
            })); 
        }

        // Requests the next video right away, so HaveRewarded can turn true again.
        RequestRewardBasedVideo ();

        // Music resumes through an event after 0.5, which is later than the 0.2 reward or skip
        // callbacks. ShowRewarded paused it directly.
        UnityTimer.Start(this, 0.5f, (Callback)(() => {
            CitrusEventManager.instance.Raise(new ResumeBGMEvent());
        }));
    }

	private void HandleRewardBasedVideoLeftApplication(object sender, EventArgs args)
	{
        GameDebug.Log("Admob: Video successfully left");
    }


	/// <summary>
	/// Loads an empty request into the shared RewardBasedVideoAd instance. The result arrives
	/// through the handlers attached in Start.
	/// </summary>
	private void RequestRewardBasedVideo() {
        string adUnitId = "ADMOB_REWARDED_AD_UNIT_ID";

        AdRequest request = new AdRequest.Builder()
                .Build();
        this.rewardBasedVideo.LoadAd(request, adUnitId);
	}
	#endregion


	#region AdMob_INTERSTITIAL
	/// <summary>
	/// Each interstitial object is used once. The previous one is destroyed before a new one is
	/// created and given all five handlers, so handlers never pile up on an old object. This runs
	/// at start, after each close, after a failed show, and 1 * 60 after a failed load.
	/// </summary>
	private void SetUpInterstitial() {
		string adUnitId = "ADMOB_INTERSTITIAL_AD_UNIT_ID";

		if (this.interstitialAd != null) {
			this.interstitialAd.Destroy ();
		}

		this.interstitialAd = new InterstitialAd(adUnitId);

		this.interstitialAd.OnAdClosed += this.HandleInterstitialAdClosed;
		this.interstitialAd.OnAdFailedToLoad += this.HandleInterstitialAdFailedToLoad;
		this.interstitialAd.OnAdLeavingApplication += this.HandleInterstitialAdLeavingApplication;
		this.interstitialAd.OnAdLoaded += this.HandleInterstitialAdLoaded;
		this.interstitialAd.OnAdOpening += this.HandleInterstitialAdOpening;

		AdRequest request = new AdRequest.Builder()
			.Build();
		this.interstitialAd.LoadAd(request);
	}

	private void HandleInterstitialAdClosed(object sender, EventArgs args)
	{
		GameDebug.Log("Interstitial Ad Closed");

		//Ad closed, Set up again and delay resume music;
		this.SetUpInterstitial ();
        // Resumes music after a delay of 3 by calling GameSoundManager directly, unlike the event
        // used for rewarded videos.
        UnityTimer.Start(this, 3, (Callback)(() =>
        {
            GameSoundManager.Instance.ResumeBGM();
        }));
    }

	private void HandleInterstitialAdFailedToLoad(object sender, AdFailedToLoadEventArgs args)
	{
		GameDebug.Log("Interstitial Ad Failed To Load");

		UnityTimer.Start (this, 1 * 60, (CitrusFramework.Callback)(() => {
			this.SetUpInterstitial ();
		})); 
	}

	private void HandleInterstitialAdLeavingApplication(object sender, EventArgs args)
	{
		GameDebug.Log("Interstitial Ad Leaving Application");//Exit
	}

	private void HandleInterstitialAdLoaded(object sender, EventArgs args)
	{
		GameDebug.Log("Interstitial Ad Loaded");
	}

	private void HandleInterstitialAdOpening(object sender, EventArgs args)
	{
		GameDebug.Log("Interstitial Ad Opening");
	}
	#endregion
}
