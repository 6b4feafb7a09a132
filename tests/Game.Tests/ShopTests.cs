/*
 * Drives the map scene's diamond shop, sell event and store purchases through button presses,
 * moving the host clock with Host.Step, RunFor or RunUntil before checking diamond counts, saved
 * receipt states and which views are active. Each test starts from Map(), which makes a new
 * device, runs the loading scene to Play, builds the map and adds the shop prefabs to the pool. A
 * paid purchase needs PayNext to run before the pack or Buy button is pressed: it queues the
 * store's approved answer and posts the same receipt JSON to the server. The unpaid test queues no
 * answer before its click.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using CitrusFramework;
using MiniJSON;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Xunit;
using static SceneObjects;

// The resource bar, the diamond shop, store purchases and their receipt check, the sell event.
public class ShopTests
{
	/// <summary>
	/// One client shared by the whole class; only PayNext posts through it, to the address built by
	/// TestGame.ServerUrl.
	/// </summary>
	static readonly HttpClient sServer = new HttpClient();

	[Fact]
	public void ResourceBarOpensTheShopListingThePacksAndClosingRaisesThePostCloseEvent()
	{
		MenuScene map = Map();
		map.Bar.AddDiamond();
		Transform grid = map.View("DiamondView").transform.Find("Grid");
		var packs = GameDiamondManager.Instance.DiamondProductDic;
		// One grid row per pack, in the same index order, so row i is checked against pack i
		// below.
		Assert.Equal(packs.Count, grid.childCount);
		for (int i = 0; i < packs.Count; i++)
		{
			// Entries are read by int index from 0 to Count-1, and each is cast to GameDataDiamond
			// to reach its pack data.
			var pack = ((GameDataDiamond)packs[i]).diamondInformation;
			Assert.Equal(pack.Diamond.ToString(), grid.GetChild(i).Find("Diamond").GetComponent<Text>().text);
			// Every row is expected to show this same price text, whatever the pack.
			Assert.Equal("$0.01", grid.GetChild(i).Find("Price").GetComponent<Text>().text);
		}

		map.Bar.AddGold();
		Assert.True(map.View("GoldView").activeInHierarchy);

		bool closed = false;
		// The listener is added before Close, so an event raised during the half second of RunFor
		// sets the flag; if it never fires the flag stays false.
		CitrusEventManager.instance.AddListener<DiamondViewPostCloseEvent>(e => closed = true, false);
		map.View("DiamondView").GetComponent<UIDiamondView>().Close();
		Host.RunFor(0.5f);
		Assert.True(closed);
		Assert.False(map.View("DiamondView").activeInHierarchy);
	}

	[Fact]
	public void UnpaidPurchaseGrantsNothingAndCountsTheFailure()
	{
		MenuScene map = Map();
		int diamonds = UserItemManager.Instance.GetCount(UserItemManager.diamondId);
		long fails = UserStatusManager.Instance.GetFailPurchaseCount();

		map.Bar.AddDiamond();
		// PayNext is not called first, so no approved store answer is queued for this click.
		Pack(map, 0).onClick.Invoke();
		// The diamond and fail counts checked below are compared against the values read before
		// the click.
		Host.Step(5);

		Assert.Equal(diamonds, UserItemManager.Instance.GetCount(UserItemManager.diamondId));
		Assert.Equal(fails + 1, UserStatusManager.Instance.GetFailPurchaseCount());
		Assert.True(map.Main.HaveMessage());
		// Assert.All also passes on an empty dictionary, so this checks only that any saved
		// receipt is marked Failed, not that one exists.
		Assert.All(UserSocialManager.Instance.SocialSave.VerityIAPDic.Values, d => Assert.Equal(IAPData.IAPState.Failed, d.State));
	}

	[Fact]
	public void PaidAndVerifiedPurchaseAddsThePackOnceAndTheBarShowsIt()
	{
		MenuScene map = Map();
		// The second pack (index 1), the same row that Pack(map, 1) presses below.
		var pack = ((GameDataDiamond)GameDiamondManager.Instance.DiamondProductDic[1]).diamondInformation;
		int diamonds = UserItemManager.Instance.GetCount(UserItemManager.diamondId);

		map.Bar.AddDiamond();
		// Queued before the click so this purchase gets the approved answer; the tokens are kept
		// to replay the receipt later.
		Dictionary<string, string> tokens = PayNext(pack.PurchaseId);
		Pack(map, 1).onClick.Invoke();
		// RunUntil returns false if the count has not changed within its limit of 500, which fails
		// the test instead of hanging it.
		Assert.True(Host.RunUntil(() => UserItemManager.Instance.GetCount(UserItemManager.diamondId) != diamonds, 500));

		Assert.Equal(diamonds + pack.Diamond, UserItemManager.Instance.GetCount(UserItemManager.diamondId));
		Assert.Equal((diamonds + pack.Diamond).ToString(), map.Diamonds.text);
		// Assert.Single fails unless exactly one receipt was saved, and returns its key for the
		// state check and the replays.
		string receipt = Assert.Single(UserSocialManager.Instance.SocialSave.VerityIAPDic.Keys);
		Assert.Equal(IAPData.IAPState.Verified, UserSocialManager.Instance.SocialSave.GetIAPState(receipt));

		// The same receipt again, also after a restart: nothing more.
		UserSocialManager.Instance.ReceiveIAP_Pack(receipt, tokens, true);
		// Restart rebuilds every static manager, so the second replay runs against state loaded
		// afresh rather than what was held in memory.
		TestGame.Restart();
		UserSocialManager.Instance.ReceiveIAP_Pack(receipt, tokens, true);
		Assert.Equal(diamonds + pack.Diamond, UserItemManager.Instance.GetCount(UserItemManager.diamondId));
	}

	[Fact]
	public void SellEventBuysTheStarterPackThenHidesItsButtonAndCloses()
	{
		MenuScene map = Map();
		// The out parameters hand back the Buy button pressed below and the animator whose state
		// is checked at the end.
		UISellEventView view = SellEvent(map, out UISellEventButton button, out Button buy, out Animator anim);
		int diamonds = UserItemManager.Instance.GetCount(UserItemManager.diamondId);

		button.GetComponent<Button>().onClick.Invoke();
		Host.Step();
		Assert.True(view.gameObject.activeSelf);
		Assert.Equal("$0.01", view.transform.Find("Price").GetComponent<Text>().text);
		// Queued after the view opens and before Buy is pressed, so the Buy click gets the
		// approved answer.
		PayNext(UnityIAPController.StarterPack);
		buy.onClick.Invoke();
		// The sell button hiding is what marks the purchase as done here.
		Assert.True(Host.RunUntil(() => !button.gameObject.activeSelf, 500));

		// The starter pack is expected to add 125 diamonds, unlimited stamina and a starter pack
		// status of 1.
		Assert.Equal(diamonds + 125, UserItemManager.Instance.GetCount(UserItemManager.diamondId));
		Assert.True(UserStatusManager.Instance.HaveUnlimitedStamina());
		Assert.Equal(1, UserStatusManager.Instance.GetStarterPackStatus());

		// The message, then the skin shown, then the view closes.
		map.View("CommonPopUpView").GetComponent<UICommonPopup>().OK();
		Host.RunFor(0.5f);
		Assert.True(map.Main.HaveSkinCollection());
		UnityEngine.Object.FindObjectOfType<UISkinCollectionView>().PostClose();
		Host.Step(3);
		// The Out state is reached through the "out" transition added in SellEvent; its infinite
		// length keeps the animator there.
		Assert.Equal("Out", anim.CurrentState);
	}

	// Makes the store answer paid for the next purchase with a new receipt, and lets the
	// server's receipt check accept it. Returns the receipt's tokens as the game keeps them.
	static Dictionary<string, string> PayNext(string productId)
	{
		// Fresh GUIDs give every call its own order id and purchase token, so receipts from
		// different calls never share them.
		string json = Json.Serialize(new Dictionary<string, object> {
			{ "orderId", "GPA.test-" + Guid.NewGuid().ToString("N") },
			{ "packageName", "com.example.puzzlegame" },
			{ "productId", productId },
			{ "purchaseToken", Guid.NewGuid().ToString("N") },
		});
		// The purchase JSON goes in as a string field of the payload, which is itself a string
		// field of the receipt handed to the store.
		string payload = Json.Serialize(new Dictionary<string, object> { { "json", json }, { "signature", "sig" } });
		StoreStandIn.ApproveNextPurchase(Json.Serialize(new Dictionary<string, object> {
			{ "Store", "GooglePlay" }, { "TransactionID", "t" }, { "Payload", payload } }));
		// The exact json string from the payload is posted; .Result blocks until the server
		// replies.
		var allow = sServer.PostAsync(TestGame.ServerUrl("test/allow_receipt"), new StringContent(json)).Result;
		Assert.True(allow.IsSuccessStatusCode);
		// The signature and originalJson values match what went into the payload.
		return new Dictionary<string, string> { { "signature", "sig" }, { "originalJson", json } };
	}

	// The map scene after the loading scene ran (which sets up the store), with the shop views.
	static MenuScene Map()
	{
		TestGame.NewDevice();
		TestGame.RunToPlay();
		MenuScene map = MenuScene.Build();
		// Registered after the map is built and before any test opens a shop view.
		PoolBoss.AddPrefab(Shop("DiamondView"));
		PoolBoss.AddPrefab(Shop("GoldView"));
		return map;
	}

	// A shop view: a grid of pack rows, made from the row prefab.
	static GameObject Shop(string name)
	{
		UIDiamondView shop = Popup<UIDiamondView>(Host.CreatePrefab(name));
		Host.SetField(shop, "grid", Child(shop.gameObject, "Grid").transform);
		GameObject row = Host.CreatePrefab("Pack");
		// Each row gets a Button for Pack() to press and Diamond and Price Text children for the
		// listing test to read.
		row.AddComponent<Button>();
		Child(row, "Diamond").AddComponent<Text>();
		Child(row, "Price").AddComponent<Text>();
		Host.SetField(shop, "packPrefab", row);
		return shop.gameObject;
	}

	static Button Pack(MenuScene map, int index)
	{
		// GetChild throws if the index is past the rows present.
		return map.View("DiamondView").transform.Find("Grid").GetChild(index).GetComponent<Button>();
	}

	// The sell event's button and its view (closed), as they sit on the map.
	static UISellEventView SellEvent(MenuScene map, out UISellEventButton button, out Button buy, out Animator anim)
	{
		// Both objects are made under the main menu object; the button's object is activated only
		// after its fields are set.
		GameObject view = Child(map.Main.gameObject, "SellEventView", false);
		anim = view.AddComponent<Animator>();
		anim.AddState("Out", float.PositiveInfinity);
		anim.AddTransition("out", "Out");
		UISellEventView sell = view.AddComponent<UISellEventView>();
		buy = Child(view, "Buy").AddComponent<Button>();
		Host.SetField(sell, "BuyBtn", buy);
		Host.SetField(sell, "CloseBtn", Child(view, "Close").AddComponent<Button>());
		Host.SetField(sell, "Price", Child(view, "Price").AddComponent<Text>());

		GameObject go = Child(map.Main.gameObject, "SellEventButton", false);
		go.AddComponent<Button>();
		button = go.AddComponent<UISellEventButton>();
		Host.SetField(button, "SellEventView", sell);
		Host.SetField(button, "CountDown", Child(go, "CountDown").AddComponent<Text>());
		go.SetActive(true);
		// One step lets the newly active button run its start-up code before the test uses it.
		Host.Step();
		return sell;
	}
}
