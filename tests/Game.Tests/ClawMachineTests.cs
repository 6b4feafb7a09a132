/*
 * Drives the claw machine on the map through MenuScene. A free draw picks from the "Free" group
 * and counts the free use, while a paid draw costs diamonds and is refused when too few are held.
 * A draw interrupted by a restart is shown again and finished on the next opening. A drawn reward
 * is held as the unfinished claw reward id, which is -1 when none is pending, until FinishClaw
 * completes it.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The claw machine, opened on the map.
public class ClawMachineTests
{
	/// <summary>
	/// Snapshots the player's count of each item a reward lists, keyed by item id. A duplicated id
	/// keeps one entry.
	/// </summary>
	static Dictionary<int, int> Counts(GameDataLottory reward)
	{
		var counts = new Dictionary<int, int>();
		foreach (int id in reward.RewardContent)
			counts[id] = UserItemManager.Instance.GetCount(id);
		return counts;
	}

	internal static MenuScene NewPlayerOnTheMap()
	{
		TestGame.NewDevice();
		UserStatusManager.Instance.SetTutorLottoryUsed(1);
		// A fixed seed makes the draws repeat on every run.
		Random.InitState(3);
		return MenuScene.Build();
	}

	[Fact]
	public void FreeClawDrawsFromTheFreeGroupAddsItsItemsAndCountsIt()
	{
		MenuScene scene = NewPlayerOnTheMap();
		scene.OpenClaw();
		Assert.True(scene.Free.interactable);
		int gold = UserItemManager.Instance.GetCount(0);
		int diamonds = UserItemManager.Instance.GetCount(UserItemManager.diamondId);

		scene.Free.onClick.Invoke();
		// The draw completes over frames, and the id stays -1 until the claw has picked a reward.
		Assert.True(Host.RunUntil(() => UserStatusManager.Instance.GetUnfinishedClawRewardId() >= 0, 60));
		var reward = (GameDataLottory)GameLottoryManager.Instance.LottoryDic[UserStatusManager.Instance.GetUnfinishedClawRewardId()];
		Assert.Equal("Free", reward.LottoryType);
		Assert.Equal(1, UserStatusManager.Instance.GetFreeClawCount());
		Assert.False(scene.Free.interactable);

		scene.FinishClaw();
		// IndexOf gives -1 when the reward has no gold (id 0), making the expected gain 0.
		// Otherwise the gain is RewardNumber at the same index. The diamond check below works the
		// same way.
		int i = reward.RewardContent.IndexOf(0);
		Assert.Equal(gold + (i < 0 ? 0 : reward.RewardNumber[i]), UserItemManager.Instance.GetCount(0));
		i = reward.RewardContent.IndexOf(UserItemManager.diamondId);
		Assert.Equal(diamonds + (i < 0 ? 0 : reward.RewardNumber[i]), UserItemManager.Instance.GetCount(UserItemManager.diamondId));
	}

	[Fact]
	public void WithNoFreeClawLeftAClawCostsDiamondsAndTooFewDiamondsDrawNothing()
	{
		MenuScene scene = NewPlayerOnTheMap();
		// All three free uses are spent, so the free button starts disabled.
		UserStatusManager.Instance.SetFreeClawCount(3);
		int price = 30;
		// Adds the difference, negative when above 30, so the balance becomes exactly 30.
		UserItemManager.Instance.AddItem(UserItemManager.diamondId, price - UserItemManager.Instance.GetCount(UserItemManager.diamondId));
		scene.OpenClaw();
		Assert.False(scene.Free.interactable);

		// Invoking onClick directly ignores interactable. The click draws nothing, keeps the id at
		// -1 and opens a popup.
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
		// The 30 paid leave 0, so the expected balance is just the reward's own diamonds, or 0 if
		// it has none.
		int left = i < 0 ? 0 : reward.RewardNumber[i];
		Assert.Equal(left, UserItemManager.Instance.GetCount(UserItemManager.diamondId));
		scene.FinishClaw();

		// With only the leftover diamonds, a second paid tap draws nothing, keeps the balance and
		// opens the diamond view.
		scene.Paid.onClick.Invoke();
		Assert.Equal(-1, UserStatusManager.Instance.GetUnfinishedClawRewardId());
		Assert.Equal(left, UserItemManager.Instance.GetCount(UserItemManager.diamondId));
		Assert.NotNull(Object.FindObjectOfType<UIDiamondView>());
	}

	[Fact]
	public void AClawStoppedBeforeARestartIsFinishedOnTheNextOpening()
	{
		MenuScene scene = NewPlayerOnTheMap();
		scene.OpenClaw();
		scene.Free.onClick.Invoke();
		Assert.True(Host.RunUntil(() => UserStatusManager.Instance.GetUnfinishedClawRewardId() >= 0, 60));
		int id = UserStatusManager.Instance.GetUnfinishedClawRewardId();
		var reward = (GameDataLottory)GameLottoryManager.Instance.LottoryDic[id];
		Dictionary<int, int> given = Counts(reward);

		// Restarting before FinishClaw: the unfinished id survives in the saved status.
		TestGame.Restart();
		scene = MenuScene.Build();
		Assert.Equal(id, UserStatusManager.Instance.GetUnfinishedClawRewardId());
		scene.OpenClaw();
		Assert.True(Host.RunUntil(() => scene.Popup != null, 60));
		Assert.Equal(reward.RewardContent.Count, scene.Popup.GetComponentsInChildren<UIRewardItem>().Length);

		scene.FinishClaw();
		// Finishing after the restart leaves the counts where they were when the draw stopped, and
		// the free count stays at 1.
		Assert.Equal(given, Counts(reward));
		Assert.Equal(1, UserStatusManager.Instance.GetFreeClawCount());
	}
}
