/*
 * Exercises AdsUtility's rewarded videos and interstitials. Each rewarded place must raise its own
 * reward event, and an early close raises only that place's skip event if it has one. An
 * interstitial updates the last-shown time only when one was loaded. Typed listeners on
 * CitrusEventManager collect the raised events into one shared static list.
 */
using System;
using System.Collections.Generic;
using CitrusFramework;
using GoogleMobileAds.Api;
using UnityEngine;
using Xunit;

// Rewarded videos for each place, interstitials and the daily ad counters.
public class AdsTests
{
	/// <summary>
	/// Shared by every listener. Each loop pass clears it, so it holds only the events raised by
	/// one show.
	/// </summary>
	static List<string> sRaised = new List<string>();

	static void Listen<T>() where T : CitrusGameEvent
	{
		// Records the event type's name, so assertions compare against class names as strings.
		CitrusEventManager.instance.AddListener<T>(e => sRaised.Add(typeof(T).Name));
	}

	static AdsUtility StartAds()
	{
		AdsUtility ads = Singleton<AdsUtility>.Instance;
		// One frame step after taking the singleton, before any ad is requested.
		Host.Step(1);
		return ads;
	}

	[Fact]
	public void VideoRaisesItsPlacesRewardEventOrOnAnEarlyCloseItsSkipEvent()
	{
		TestGame.NewDevice();
		AdsUtility ads = StartAds();
		sRaised.Clear();
		Listen<PlusFiveVideoEvent>(); Listen<PlusFiveVideoSkipEvent>();
		Listen<FreeSkinVideoEvent>(); Listen<FreeSkinVideoSkipEvent>();
		Listen<MapVideoEvent>(); Listen<ClawMachineVideoEvent>(); Listen<FreeBoosterVideoEvent>();

		var places = new (AdsUtility.AdLocation place, string reward, string skip)[] {
			(AdsUtility.AdLocation.PlusFive, "PlusFiveVideoEvent", "PlusFiveVideoSkipEvent"),
			(AdsUtility.AdLocation.FreeCharacter, "FreeSkinVideoEvent", "FreeSkinVideoSkipEvent"),
			(AdsUtility.AdLocation.MapReward, "MapVideoEvent", null),
			(AdsUtility.AdLocation.ClawMachine, "ClawMachineVideoEvent", null),
			(AdsUtility.AdLocation.FreeBooster, "FreeBoosterVideoEvent", null),
		};
		foreach (var p in places)
		{
			sRaised.Clear();
			ads.ShowRewarded(p.place);
			// One second of simulated time lets the video play out and raise its event.
			Host.RunFor(1f);
			Assert.Equal(new[] { p.reward }, sRaised);
		}

		// Closed before the reward: only the places with a skip event hear of it.
		RewardBasedVideoAd.CloseEarly = true;
		foreach (var p in places)
		{
			sRaised.Clear();
			ads.ShowRewarded(p.place);
			Host.RunFor(1f);
			// A place with a null skip expects no event at all, as for MapReward, ClawMachine and
			// FreeBooster.
			Assert.Equal(p.skip == null ? new string[0] : new[] { p.skip }, sRaised);
		}
	}

	[Fact]
	public void InterstitialShowsOnlyWhenLoaded()
	{
		TestGame.NewDevice();
		AdsUtility ads = StartAds();

		// The next interstitial fails to load once this one closes: no show, the last time stays.
		RewardBasedVideoAd.FailToLoad = true;
		// Ticks taken before the call bound the stored time from below, so InRange proves it was
		// stamped during this call.
		long before = DateTime.Now.Ticks;
		ads.ShowInterstitial();
		long shown = UserStatusManager.Instance.GetLastInterstitialTicks();
		Assert.InRange(shown, before, DateTime.Now.Ticks);
		RewardBasedVideoAd.FailToLoad = false;
		// The load after the first show failed, so this call shows nothing and the stored time
		// stays. The third call finds an ad loaded and moves the time forward.
		ads.ShowInterstitial();
		Assert.Equal(shown, UserStatusManager.Instance.GetLastInterstitialTicks());
		ads.ShowInterstitial();
		Assert.True(UserStatusManager.Instance.GetLastInterstitialTicks() > shown);
	}
}
