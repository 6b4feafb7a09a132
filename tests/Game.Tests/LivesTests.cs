using System;
using System.Collections.Generic;
using CitrusFramework;
using DG.Tweening;
using GoogleMobileAds.Api;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

// Job 8: lives, their recovery, the level start's cost and the restore-life popup on the map.
public class LivesTests
{
	// The map scene as its scene file would hold it: GameMenuMain, its HUD and load-level panel,
	// the pooled popups, and the ads object that an earlier scene leaves alive.
	class MapScene
	{
		public GameMenuMain Main;
		public UILoadLevelView LoadLevelView;

		public static MapScene Build()
		{
			var scene = new MapScene();
			new GameObject("AdsUtility").AddComponent<AdsUtility>();

			Popup<UIRestoreLifeView>("RestoreLifeView", (go, v) =>
			{
				v.price = Child(go, "Price", true).AddComponent<Text>();
				v.adGroup = Child(go, "AdGroup", true);
				v.particleGroup = Child(go, "Particles", false);
			});
			Popup<UIDiamondView>("DiamondView", null);
			Popup<UIConfirmation>("ConfirmationView", null);
			Popup<UICommonPopup>("CommonPopUpView", (go, v) => Host.SetField(v, "messageText", Child(go, "Message", true).AddComponent<Text>()));

			var root = new GameObject("GameMenuMain");
			root.SetActive(false);
			scene.Main = root.AddComponent<GameMenuMain>();
			scene.Main.FaderRoot = Child(root, "FaderRoot", false).transform;
			Host.SetField(scene.Main, "HiliteLayer", Child(root, "HiliteLayer", true).transform);
			Host.SetField(scene.Main, "Pools", new List<GameObject>());

			GameObject hud = Child(root, "MapHud", true);
			scene.Main.mapHud = hud.AddComponent<UIMapHud>();
			UIResourceTopMenu top = Child(hud, "TopMenu", true).AddComponent<UIResourceTopMenu>();
			top.diamond = Child(top.gameObject, "Diamond", true).transform;
			top.onSale = Child(top.gameObject, "OnSale", true);
			top.fillLifeEffect = Child(top.gameObject, "FillLifeEffect", false);
			scene.Main.mapHud.topMenu = top;

			scene.LoadLevelView = View<UILoadLevelView>(Child(root, "LoadLevelView", false));
			scene.Main.LoadLevelView = scene.LoadLevelView;

			root.SetActive(true);
			Host.Step(2);
			return scene;
		}

		static void Popup<T>(string name, Action<GameObject, T> fill) where T : UIMoveAnimationView
		{
			GameObject go = Host.CreatePrefab(name);
			T view = View<T>(go);
			if (fill != null)
				fill(go, view);
			PoolBoss.AddPrefab(go);
		}

		// A popup with its canvas group and the enter and close tweens.
		static T View<T>(GameObject go) where T : UIMoveAnimationView
		{
			go.AddComponent<CanvasGroup>();
			GameObject anim = Child(go, "Anim", true);
			anim.AddComponent<DOTweenAnimation>();
			anim.AddComponent<DOTweenAnimation>();
			T view = go.AddComponent<T>();
			view.enterAnimation = anim.GetComponent<DOTweenAnimation>();
			view.buttons = new List<Button>();
			return view;
		}

		public T Open<T>(string name) where T : Component
		{
			Transform t = Main.GetHighlightLayer().Find(name);
			return t != null && t.gameObject.activeInHierarchy ? t.GetComponent<T>() : null;
		}
	}

	static GameObject Child(GameObject parent, string name, bool active)
	{
		var go = new GameObject(name);
		go.transform.SetParent(parent.transform, false);
		go.SetActive(active);
		return go;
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
		MapScene.Build();
		Assert.Equal(2, Lives);
		Assert.Equal(t0.AddMinutes(60 + 3 * 30), Singleton<NotificationUtility>.Instance.Scheduled[NotificationUtility.StaminaFullKey]);

		// The 10 minutes already run count after a restart: 20 more give the third life.
		TestGame.Restart();
		UnbiasedTime.SetNow(t0.AddMinutes(90));
		MapScene.Build();
		Assert.Equal(3, Lives);

		// A day later the lives stop at the cap of 5.
		TestGame.Restart();
		UnbiasedTime.SetNow(t0.AddDays(1));
		MapScene.Build();
		Assert.Equal(5, Lives);
	}

	[Fact]
	public void LevelStartNeedsItsCostInLivesOrOpensTheRestoreLifeView()
	{
		TestGame.NewDevice();
		MapScene scene = MapScene.Build();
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
		MapScene scene = MapScene.Build();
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
	}

	[Fact]
	public void AdGivesALifeCountsForTheDayAndWithoutAnAdShowsTheMessage()
	{
		TestGame.NewDevice();
		MapScene scene = MapScene.Build();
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
