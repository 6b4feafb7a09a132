using System;
using CitrusFramework;
using GoogleMobileAds.Api;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

// Lives, their recovery, the level start's cost and the restore-life popup on the map.
public class LivesTests
{
	// The map with its HUD, which counts the lives up while the map is up.
	static MenuScene Map()
	{
		MenuScene scene = MenuScene.Build();
		scene.AddHud();
		return scene;
	}

	static int Lives { get { return UserItemManager.Instance.GetCount(UserItemManager.staminaId); } }
	static int Diamonds { get { return UserItemManager.Instance.GetCount(UserItemManager.diamondId); } }

	static void SetLives(int n)
	{
		UserItemManager.Instance.AddItem(UserItemManager.staminaId, n - Lives);
	}

	[Fact]
	public void LivesRecoverEachPeriodKeepThePartialPeriodAcrossARestartAndStopAtTheCap()
	{
		TestGame.NewDevice();
		DateTime t0 = new DateTime(2024, 3, 1, 12, 0, 0, DateTimeKind.Utc);
		UnbiasedTime.SetNow(t0);
		UserStatusManager.Instance.SetNotificationToggle(1);
		SetLives(0);
		UserStatusManager.Instance.ResetTicks(UserStatus.StatusType.StaminaTicksUTC);

		// Two 30-minute periods and 10 minutes of the third.
		UnbiasedTime.SetNow(t0.AddMinutes(70));
		Map();
		Assert.Equal(2, Lives);
		Assert.Equal(t0.AddMinutes(60 + 3 * 30), Singleton<NotificationUtility>.Instance.Scheduled[NotificationUtility.StaminaFullKey]);

		// The 10 minutes already run count after a restart: 20 more give the third life.
		TestGame.Restart();
		UnbiasedTime.SetNow(t0.AddMinutes(90));
		Map();
		Assert.Equal(3, Lives);

		// A day later the lives stop at the cap of 5.
		TestGame.Restart();
		UnbiasedTime.SetNow(t0.AddDays(1));
		Map();
		Assert.Equal(5, Lives);
	}

	[Fact]
	public void LevelStartNeedsItsCostInLivesOrOpensTheRestoreLifeView()
	{
		TestGame.NewDevice();
		MenuScene scene = Map();
		SetLives(0);
		UserStatusManager.Instance.ResetTicks(UserStatus.StatusType.StaminaTicksUTC);
		scene.LoadLevelView.Show(1);

		scene.LoadLevelView.StartLevel();
		Assert.Null(SceneManager.LastLoadedScene);
		Assert.NotNull(scene.Open<UIRestoreLifeView>("RestoreLifeView"));

		SetLives(1);
		scene.LoadLevelView.StartLevel();
		Assert.Equal(UILoadLevelManager.PuzzleScene, SceneManager.LastLoadedScene);
	}

	[Fact]
	public void DiamondRefillTakesThePriceAndFillsLivesOrOpensTheDiamondView()
	{
		TestGame.NewDevice();
		MenuScene scene = Map();
		CitrusEventManager.instance.Raise(new ShowNoStaminaEvent());
		UIRestoreLifeView view = scene.Open<UIRestoreLifeView>("RestoreLifeView");

		// Full lives: only the message.
		SetLives(5);
		view.PurchaseLife();
		Assert.Equal("Heart_Full_Des", scene.Open<Text>("CommonPopUpView/Message").text);

		SetLives(1);
		UserItemManager.Instance.AddItem(UserItemManager.diamondId, 100 - Diamonds);
		view.PurchaseLife();
		Assert.Equal(5, Lives);
		Assert.Equal(40, Diamonds);

		// Short of diamonds: the diamond view opens, and its close retries the refill.
		SetLives(0);
		view.PurchaseLife();
		UIDiamondView diamondView = scene.Open<UIDiamondView>("DiamondView");
		Assert.NotNull(diamondView);
		Assert.Equal(0, Lives);
		UserItemManager.Instance.AddItem(UserItemManager.diamondId, 60);
		diamondView.Close();
		Assert.Equal(5, Lives);
		Assert.Equal(40, Diamonds);

		// The retry takes nothing once lives are full, nor after a diamond view the bar opened.
		Host.RunFor(1f);
		CitrusEventManager.instance.Raise(new ShowNoStaminaEvent());
		SetLives(0);
		view.PurchaseLife();
		UserItemManager.Instance.AddItem(UserItemManager.diamondId, 60);
		SetLives(5);
		scene.Open<UIDiamondView>("DiamondView").Close();
		SetLives(2);
		scene.Bar.AddDiamond();
		scene.Open<UIDiamondView>("DiamondView").Close();
		Assert.Equal(2, Lives);
		Assert.Equal(100, Diamonds);
	}

	[Fact]
	public void RestoreLifeViewClosesAndOpensWithoutACanvasGroupAndItsOwnEnterTweenKeepsItsSize()
	{
		TestGame.NewDevice();
		MenuScene scene = Map();
		CitrusEventManager.instance.Raise(new ShowNoStaminaEvent());
		UIRestoreLifeView view = scene.Open<UIRestoreLifeView>("RestoreLifeView");
		Host.RunFor(1f);

		// Without a CanvasGroup it closes (back to the pool) and opens at once.
		UnityEngine.Object.DestroyImmediate(view.GetComponent<CanvasGroup>());
		view.Close();
		Assert.Null(scene.Open<UIRestoreLifeView>("RestoreLifeView"));
		CitrusEventManager.instance.Raise(new ShowNoStaminaEvent());
		Assert.Same(view, scene.Open<UIRestoreLifeView>("RestoreLifeView"));

		// Its own enter tween brings it in at full size.
		view.Close();
		view.UseDefaultEnterTween = false;
		CitrusEventManager.instance.Raise(new ShowNoStaminaEvent());
		Host.RunFor(1f);
		Assert.Equal(Vector3.one, view.enterAnimation.transform.localScale);
	}

	[Fact]
	public void AdGivesALifeCountsForTheDayAndWithoutAnAdShowsTheMessage()
	{
		TestGame.NewDevice();
		MenuScene scene = Map();
		SetLives(2);
		CitrusEventManager.instance.Raise(new ShowNoStaminaEvent());
		UIRestoreLifeView view = scene.Open<UIRestoreLifeView>("RestoreLifeView");
		Assert.True(view.adGroup.activeSelf);

		// The next ad fails to load once this one closes.
		RewardBasedVideoAd.FailToLoad = true;
		view.WatchAd();
		Host.RunFor(1f);
		Assert.Equal(3, Lives);
		Assert.Equal(1, UserStatusManager.Instance.GetFreeStaminaCount());

		Host.RunFor(6f);
		view.WatchAd();
		Assert.Equal("Internet_Unconnect_Des", scene.Open<Text>("CommonPopUpView/Message").text);
		Assert.Equal(3, Lives);
	}
}
