using System;
using System.Collections.Generic;
using System.Net.Http;
using CitrusFramework;
using DG.Tweening;
using MiniJSON;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Xunit;

// Job 9: the resource bar, the diamond shop, store purchases and their receipt check, the sell event.
public class ShopTests
{
	static readonly HttpClient sServer = new HttpClient();

	[Fact]
	public void ResourceBarOpensTheShopListingThePacksAndClosingRaisesThePostCloseEvent()
	{
		MapScene map = MapScene.Build();
		map.Bar.AddDiamond();
		Transform grid = map.View("DiamondView").transform.Find("Grid");
		var packs = GameDiamondManager.Instance.DiamondProductDic;
		Assert.Equal(packs.Count, grid.childCount);
		for (int i = 0; i < packs.Count; i++)
		{
			var pack = ((GameDataDiamond)packs[i]).diamondInformation;
			Assert.Equal(pack.Diamond.ToString(), grid.GetChild(i).Find("Diamond").GetComponent<Text>().text);
			Assert.Equal("$0.01", grid.GetChild(i).Find("Price").GetComponent<Text>().text);
		}

		map.Bar.AddGold();
		Assert.True(map.View("GoldView").activeInHierarchy);

		bool closed = false;
		CitrusEventManager.instance.AddListener<DiamondViewPostCloseEvent>(e => closed = true, false);
		map.View("DiamondView").GetComponent<UIDiamondView>().Close();
		Host.RunFor(0.5f);
		Assert.True(closed);
		Assert.False(map.View("DiamondView").activeInHierarchy);
	}

	[Fact]
	public void UnpaidPurchaseGrantsNothingAndCountsTheFailure()
	{
		MapScene map = MapScene.Build();
		int diamonds = UserItemManager.Instance.GetCount(UserItemManager.diamondId);
		long fails = UserStatusManager.Instance.GetFailPurchaseCount();

		map.Bar.AddDiamond();
		map.Pack(0).onClick.Invoke();
		Host.Step(5);

		Assert.Equal(diamonds, UserItemManager.Instance.GetCount(UserItemManager.diamondId));
		Assert.Equal(fails + 1, UserStatusManager.Instance.GetFailPurchaseCount());
		Assert.True(map.Main.HaveMessage());
		Assert.All(UserSocialManager.Instance.SocialSave.VerityIAPDic.Values, d => Assert.Equal(IAPData.IAPState.Failed, d.State));
	}

	[Fact]
	public void PaidAndVerifiedPurchaseAddsThePackOnceAndTheBarShowsIt()
	{
		MapScene map = MapScene.Build();
		var pack = ((GameDataDiamond)GameDiamondManager.Instance.DiamondProductDic[1]).diamondInformation;
		int diamonds = UserItemManager.Instance.GetCount(UserItemManager.diamondId);

		map.Bar.AddDiamond();
		Dictionary<string, string> tokens = PayNext(pack.PurchaseId);
		map.Pack(1).onClick.Invoke();
		Assert.True(Host.RunUntil(() => UserItemManager.Instance.GetCount(UserItemManager.diamondId) != diamonds, 500));

		Assert.Equal(diamonds + pack.Diamond, UserItemManager.Instance.GetCount(UserItemManager.diamondId));
		Assert.Equal((diamonds + pack.Diamond).ToString(), map.Diamonds.text);
		string receipt = Assert.Single(UserSocialManager.Instance.SocialSave.VerityIAPDic.Keys);
		Assert.Equal(IAPData.IAPState.Verified, UserSocialManager.Instance.SocialSave.GetIAPState(receipt));

		// The same receipt again, also after a restart: nothing more.
		UserSocialManager.Instance.ReceiveIAP_Pack(receipt, tokens, true);
		TestGame.Restart();
		UserSocialManager.Instance.ReceiveIAP_Pack(receipt, tokens, true);
		Assert.Equal(diamonds + pack.Diamond, UserItemManager.Instance.GetCount(UserItemManager.diamondId));
	}

	[Fact]
	public void SellEventBuysTheStarterPackThenHidesItsButtonAndCloses()
	{
		MapScene map = MapScene.Build();
		UISellEventView view = map.SellEvent(out UISellEventButton button, out Button buy, out Animator anim);
		int diamonds = UserItemManager.Instance.GetCount(UserItemManager.diamondId);

		button.GetComponent<Button>().onClick.Invoke();
		Host.Step();
		Assert.True(view.gameObject.activeSelf);
		Assert.Equal("$0.01", view.transform.Find("Price").GetComponent<Text>().text);
		PayNext(UnityIAPController.StarterPack);
		buy.onClick.Invoke();
		Assert.True(Host.RunUntil(() => !button.gameObject.activeSelf, 500));

		Assert.Equal(diamonds + 125, UserItemManager.Instance.GetCount(UserItemManager.diamondId));
		Assert.True(UserStatusManager.Instance.HaveUnlimitedStamina());
		Assert.Equal(1, UserStatusManager.Instance.GetStarterPackStatus());

		// The message, then the skin shown, then the view closes.
		map.View("CommonPopUpView").GetComponent<UICommonPopup>().OK();
		Host.RunFor(0.5f);
		Assert.True(map.Main.HaveSkinCollection());
		UnityEngine.Object.FindObjectOfType<UISkinCollectionView>().PostClose();
		Host.Step(3);
		Assert.Equal("Out", anim.CurrentState);
	}

	// Makes the store answer paid for the next purchase with a new receipt, and lets the
	// server's receipt check accept it. Returns the receipt's tokens as the game keeps them.
	static Dictionary<string, string> PayNext(string productId)
	{
		string json = Json.Serialize(new Dictionary<string, object> {
			{ "orderId", "GPA.test-" + Guid.NewGuid().ToString("N") },
			{ "packageName", "com.fenberio.citrusjoy" },
			{ "productId", productId },
			{ "purchaseToken", Guid.NewGuid().ToString("N") },
		});
		string payload = Json.Serialize(new Dictionary<string, object> { { "json", json }, { "signature", "sig" } });
		StoreStandIn.ApproveNextPurchase(Json.Serialize(new Dictionary<string, object> {
			{ "Store", "GooglePlay" }, { "TransactionID", "t" }, { "Payload", payload } }));
		var allow = sServer.PostAsync(ServerSettings.Get("http://127.0.0.1:8686/test/allow_receipt"), new StringContent(json)).Result;
		Assert.True(allow.IsSuccessStatusCode);
		return new Dictionary<string, string> { { "signature", "sig" }, { "originalJson", json } };
	}
}

/// <summary>
/// The map scene as the scene file and its pool prefab would hold it, after the loading scene ran:
/// the resource bar and the shop, message and input shield popups.
/// </summary>
public class MapScene
{
	public GameMenuMain Main;
	public UIResourceTopMenu Bar;
	public Text Diamonds;

	public static MapScene Build()
	{
		TestGame.NewDevice();
		LoadingScene loading = LoadingScene.Build();
		Assert.True(Host.RunUntil(() => loading.Play.gameObject.activeInHierarchy, 1500));

		GameObject pool = Host.CreatePrefab("Pool");
		PoolBoss boss = pool.AddComponent<PoolBoss>();
		boss.poolItems.Add(ShopPrefab("DiamondView"));
		boss.poolItems.Add(ShopPrefab("GoldView"));
		GameObject message = Popup<UICommonPopup>("CommonPopUpView");
		Host.SetField(message.GetComponent<UICommonPopup>(), "messageText", Child(message, "Text").AddComponent<Text>());
		boss.poolItems.Add(message);
		Host.RegisterPrefab("UI/Menu/BlockInputShield", Host.CreatePrefab("BlockInputShield"));

		GameObject skins = Popup<UISkinCollectionView>("SkinCollectionView");
		var skinView = skins.GetComponent<UISkinCollectionView>();
		skinView.name = Child(skins, "Name").AddComponent<Text>();
		skinView.desc = Child(skins, "Desc").AddComponent<Text>();
		skinView.petGroup = Child(skins, "Pet");
		skinView.okButton = Child(skins, "OK").AddComponent<Button>();
		skinView.closeButton = Child(skins, "Close").AddComponent<Button>();
		Host.RegisterPrefab("UI/Menu/SkinCollectionView", skins);

		var scene = new MapScene();
		var root = new GameObject("GameMenuMain");
		root.SetActive(false);
		scene.Main = root.AddComponent<GameMenuMain>();
		Host.SetField(scene.Main, "HiliteLayer", Child(root, "HiliteLayer").transform);
		Host.SetField(scene.Main, "Pools", new List<GameObject> { pool });
		scene.Main.FaderLayer = Child(root, "FaderLayer").transform;

		GameObject bar = Child(root, "ResourceBar");
		bar.SetActive(false);
		scene.Bar = bar.AddComponent<UIResourceTopMenu>();
		scene.Bar.diamond = Child(bar, "Diamond").transform;
		scene.Diamonds = scene.Bar.diamond.gameObject.AddComponent<Text>();
		scene.Bar.diamondIcon = Child(bar, "DiamondIcon");
		scene.Bar.diamondVSpace = Child(bar, "DiamondVSpace");
		scene.Bar.onSale = Child(bar, "OnSale");
		scene.Bar.fillLifeEffect = Child(bar, "FillLifeEffect");
		bar.SetActive(true);

		root.SetActive(true);
		Host.Step(2);
		return scene;
	}

	public GameObject View(string name)
	{
		Transform t = Main.GetHighlightLayer().Find(name);
		Assert.NotNull(t);
		return t.gameObject;
	}

	public Button Pack(int index)
	{
		return View("DiamondView").transform.Find("Grid").GetChild(index).GetComponent<Button>();
	}

	/// <summary>
	/// The sell event's button and its view (closed), as they sit on the map.
	/// </summary>
	public UISellEventView SellEvent(out UISellEventButton button, out Button buy, out Animator anim)
	{
		GameObject view = Child(Main.gameObject, "SellEventView");
		view.SetActive(false);
		anim = view.AddComponent<Animator>();
		anim.AddState("Out", float.PositiveInfinity);
		anim.AddTransition("out", "Out");
		UISellEventView sell = view.AddComponent<UISellEventView>();
		buy = Child(view, "Buy").AddComponent<Button>();
		Host.SetField(sell, "BuyBtn", buy);
		Host.SetField(sell, "CloseBtn", Child(view, "Close").AddComponent<Button>());
		Host.SetField(sell, "Price", Child(view, "Price").AddComponent<Text>());

		GameObject go = Child(Main.gameObject, "SellEventButton");
		go.SetActive(false);
		go.AddComponent<Button>();
		button = go.AddComponent<UISellEventButton>();
		Host.SetField(button, "SellEventView", sell);
		Host.SetField(button, "CountDown", Child(go, "CountDown").AddComponent<Text>());
		go.SetActive(true);
		Host.Step();
		return sell;
	}

	// The pooled shop view: a grid of pack rows, made from the row prefab.
	static GameObject ShopPrefab(string name)
	{
		GameObject view = Popup<UIDiamondView>(name);
		UIDiamondView shop = view.GetComponent<UIDiamondView>();
		Host.SetField(shop, "grid", Child(view, "Grid").transform);
		GameObject row = Host.CreatePrefab("Pack");
		row.AddComponent<Button>();
		Child(row, "Diamond").AddComponent<Text>();
		Child(row, "Price").AddComponent<Text>();
		Host.SetField(shop, "packPrefab", row);
		return view;
	}

	// A popup prefab with its enter and close tweens on a panel under a CanvasGroup.
	static GameObject Popup<T>(string name) where T : UIMoveAnimationView
	{
		GameObject popup = Host.CreatePrefab(name);
		popup.AddComponent<CanvasGroup>();
		T view = popup.AddComponent<T>();
		GameObject panel = Child(popup, "Panel");
		panel.AddComponent<DOTweenAnimation>();
		panel.AddComponent<DOTweenAnimation>();
		view.enterAnimation = panel.GetComponent<DOTweenAnimation>();
		return popup;
	}

	static GameObject Child(GameObject parent, string name)
	{
		var go = new GameObject(name);
		go.transform.SetParent(parent.transform, false);
		return go;
	}
}
