using System.Collections.Generic;
using CitrusFramework;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// Job 12: the claw machine, opened on the map.
public class ClawMachineTests
{
	/// <summary>
	/// The map scene's part the claw machine needs, as the scene and its prefabs would hold it.
	/// </summary>
	internal class ClawScene
	{
		public GameMenuMain Main;
		public UILottory View;
		public Button Free;
		public Button Paid;

		public static ClawScene Build()
		{
			UnityEngine.SceneManagement.SceneManager.SetActiveSceneName("GameMainMenu");
			Singleton<AdsUtility>.Instance.ToString();
			PopupPrefab<UICommonPopup>("CommonPopUpView", true);
			PopupPrefab<UIDiamondView>("DiamondView", false);

			var s = new ClawScene();
			var root = new GameObject("GameMenuMain");
			root.SetActive(false);
			s.Main = root.AddComponent<GameMenuMain>();
			Host.SetField(s.Main, "HiliteLayer", Child(root, "HiliteLayer").transform);
			s.Main.FaderLayer = Child(root, "FaderLayer").transform;
			Child(root, "Tutorial").AddComponent<GameTutorialMain>();

			GameObject lottory = Child(root, "LottoryView");
			lottory.SetActive(false);
			s.View = lottory.AddComponent<UILottory>();
			s.Free = Child(lottory, "Free").AddComponent<Button>();
			s.Paid = Child(lottory, "Paid").AddComponent<Button>();
			s.Free.onClick.AddListener(s.View.PlayFree);
			s.Paid.onClick.AddListener(s.View.PlayPaid);
			Host.SetField(s.View, "freeBtn", s.Free);
			Host.SetField(s.View, "paidBtn", s.Paid);
			Host.SetField(s.View, "freeLeft", Child(lottory, "FreeLeft").AddComponent<Text>());
			s.Main.LottoryView = s.View;

			root.SetActive(true);
			Host.Step(2);
			return s;
		}

		public void Open()
		{
			Main.ShowLottoryView(true);
			Assert.True(Host.RunUntil(() => View.gameObject.activeInHierarchy, 60));
		}

		public UICommonPopup Popup { get { return Object.FindObjectOfType<UICommonPopup>(); } }

		// Closes each reward popup until the claw is over.
		public void FinishClaw()
		{
			Assert.True(Host.RunUntil(() =>
			{
				if (Popup != null)
					Popup.OK();
				return UserStatusManager.Instance.GetUnfinishedClawRewardId() < 0 && Popup == null;
			}, 600));
		}

		static T PopupPrefab<T>(string name, bool bRewardGrid) where T : UIMoveAnimationView
		{
			GameObject root = Host.CreatePrefab(name);
			root.AddComponent<CanvasGroup>();
			GameObject anim = Child(root, "Anim");
			anim.AddComponent<DOTweenAnimation>();
			anim.AddComponent<DOTweenAnimation>();
			T view = root.AddComponent<T>();
			view.enterAnimation = anim.GetComponent<DOTweenAnimation>();
			if (bRewardGrid)
			{
				Host.SetField(view, "rewardGrid", Child(root, "Grid").transform);
				Host.SetField(view, "rewardItemPrefab", RewardItemPrefab());
			}
			PoolBoss.AddPrefab(root);
			return view;
		}

		static UIRewardItem RewardItemPrefab()
		{
			GameObject root = Host.CreatePrefab("RewardItem");
			UIRewardItem item = root.AddComponent<UIRewardItem>();
			item.Background = Child(root, "Bg").AddComponent<Image>();
			item.CharImage = Child(root, "Char").AddComponent<Image>();
			item.ItemImage = Child(root, "Item").AddComponent<Image>();
			item.DiamondImage = Child(root, "Diamond").AddComponent<Image>();
			item.SkinCoinImage = Child(root, "Coin").AddComponent<Image>();
			item.CouponImage = Child(root, "Coupon").AddComponent<Image>();
			item.PackageImage = Child(root, "Package").AddComponent<Image>();
			item.RewardNumber = Child(root, "Number").AddComponent<Text>();
			item.DescButton = Child(root, "Desc").AddComponent<Button>();
			item.CharSprites = new List<Sprite> { null, null, null };
			item.ItemSprites = new List<Sprite> { null, null, null };
			item.CouponSprites = new List<Sprite> { null, null, null };
			return item;
		}

		static GameObject Child(GameObject parent, string name)
		{
			var go = new GameObject(name);
			go.transform.SetParent(parent.transform, false);
			return go;
		}
	}

	static Dictionary<int, int> Counts(GameDataLottory reward)
	{
		var counts = new Dictionary<int, int>();
		foreach (int id in reward.RewardContent)
			counts[id] = UserItemManager.Instance.GetCount(id);
		return counts;
	}

	internal static ClawScene NewPlayerOnTheMap()
	{
		TestGame.NewDevice();
		UserStatusManager.Instance.SetTutorLottoryUsed(1);
		Random.InitState(3);
		return ClawScene.Build();
	}

	[Fact]
	public void FreeClawDrawsFromTheFreeGroupAddsItsItemsAndCountsIt()
	{
		ClawScene scene = NewPlayerOnTheMap();
		scene.Open();
		Assert.True(scene.Free.interactable);
		int gold = UserItemManager.Instance.GetCount(0);
		int diamonds = UserItemManager.Instance.GetCount(UserItemManager.diamondId);

		scene.Free.onClick.Invoke();
		Assert.True(Host.RunUntil(() => UserStatusManager.Instance.GetUnfinishedClawRewardId() >= 0, 60));
		var reward = (GameDataLottory)GameLottoryManager.Instance.LottoryDic[UserStatusManager.Instance.GetUnfinishedClawRewardId()];
		Assert.Equal("Free", reward.LottoryType);
		Assert.Equal(1, UserStatusManager.Instance.GetFreeClawCount());
		Assert.False(scene.Free.interactable);

		scene.FinishClaw();
		int i = reward.RewardContent.IndexOf(0);
		Assert.Equal(gold + (i < 0 ? 0 : reward.RewardNumber[i]), UserItemManager.Instance.GetCount(0));
		i = reward.RewardContent.IndexOf(UserItemManager.diamondId);
		Assert.Equal(diamonds + (i < 0 ? 0 : reward.RewardNumber[i]), UserItemManager.Instance.GetCount(UserItemManager.diamondId));
	}

	[Fact]
	public void WithNoFreeClawLeftAClawCostsDiamondsAndTooFewDiamondsDrawNothing()
	{
		ClawScene scene = NewPlayerOnTheMap();
		UserStatusManager.Instance.SetFreeClawCount(3);
		int price = 30;
		UserItemManager.Instance.AddItem(UserItemManager.diamondId, price - UserItemManager.Instance.GetCount(UserItemManager.diamondId));
		scene.Open();
		Assert.False(scene.Free.interactable);

		scene.Free.onClick.Invoke();
		Host.Step(30);
		Assert.Equal(-1, UserStatusManager.Instance.GetUnfinishedClawRewardId());
		Assert.NotNull(scene.Popup);
		scene.Popup.OK();
		Host.Step(30);

		scene.Paid.onClick.Invoke();
		var reward = (GameDataLottory)GameLottoryManager.Instance.LottoryDic[UserStatusManager.Instance.GetUnfinishedClawRewardId()];
		Assert.Equal("Paid", reward.LottoryType);
		int i = reward.RewardContent.IndexOf(UserItemManager.diamondId);
		int left = i < 0 ? 0 : reward.RewardNumber[i];
		Assert.Equal(left, UserItemManager.Instance.GetCount(UserItemManager.diamondId));
		scene.FinishClaw();

		scene.Paid.onClick.Invoke();
		Assert.Equal(-1, UserStatusManager.Instance.GetUnfinishedClawRewardId());
		Assert.Equal(left, UserItemManager.Instance.GetCount(UserItemManager.diamondId));
		Assert.NotNull(Object.FindObjectOfType<UIDiamondView>());
	}

	[Fact]
	public void AClawStoppedBeforeARestartIsFinishedOnTheNextOpening()
	{
		ClawScene scene = NewPlayerOnTheMap();
		scene.Open();
		scene.Free.onClick.Invoke();
		Assert.True(Host.RunUntil(() => UserStatusManager.Instance.GetUnfinishedClawRewardId() >= 0, 60));
		int id = UserStatusManager.Instance.GetUnfinishedClawRewardId();
		var reward = (GameDataLottory)GameLottoryManager.Instance.LottoryDic[id];
		Dictionary<int, int> given = Counts(reward);

		TestGame.Restart();
		scene = ClawScene.Build();
		Assert.Equal(id, UserStatusManager.Instance.GetUnfinishedClawRewardId());
		scene.Open();
		Assert.True(Host.RunUntil(() => scene.Popup != null, 60));
		Assert.Equal(reward.RewardContent.Count, scene.Popup.GetComponentsInChildren<UIRewardItem>().Length);

		scene.FinishClaw();
		Assert.Equal(given, Counts(reward));
		Assert.Equal(1, UserStatusManager.Instance.GetFreeClawCount());
	}
}
