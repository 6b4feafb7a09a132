using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using ItemType = PuzzleNodeInstance.ItemType;

// Jobs 4 and 5: items and boosters in a level, and the pet's skill.
public class ItemsAndSkillTests
{
	const int Hammer = 501;

	/// <summary>
	/// A battle item button under the board, as its prefab holds it.
	/// </summary>
	static PuzzleItemItem BattleItemButton(LevelScene scene, int itemId, ItemType kind)
	{
		var go = new GameObject("BattleItem" + itemId);
		go.SetActive(false);
		go.transform.SetParent(scene.Main.PuzzleItems, false);
		go.AddComponent<Image>();
		go.AddComponent<Button>();
		var particle = new GameObject("Particle");
		particle.transform.SetParent(go.transform, false);
		particle.AddComponent<ParticleSystem>();
		PuzzleItemItem item = go.AddComponent<PuzzleItemItem>();
		var prop = new PuzzleNodeInstance.NodeInitProp();
		prop.Item = kind;
		Host.SetField(item, "Prop", prop);
		Host.SetField(item, "ItemId", itemId);
		item.bg = go.GetComponent<Image>();
		item.PlusGroup = new GameObject("Plus");
		item.PlusGroup.transform.SetParent(go.transform, false);
		item.NumberGroup = new GameObject("NumberGroup");
		item.NumberGroup.transform.SetParent(go.transform, false);
		item.Number = new GameObject("Number").AddComponent<Text>();
		item.Number.transform.SetParent(item.NumberGroup.transform, false);
		go.SetActive(true);
		return item;
	}

	[Fact]
	public void GroupOfFiveMakesALineItemThatPopsItsWholeLine()
	{
		TestGame.NewDevice();
		// Level 41's bottom row starts with five reds.
		LevelScene scene = LevelScene.Start(41);
		Assert.Equal(5, scene.Group(0, 5).Count);
		scene.Tap(0, 5);
		scene.Settle();

		PuzzleNodeInstance item = scene.Node(0, 5);
		Assert.Equal(PuzzleNodeInstance.NodeType.Item, item.Type);
		Assert.Contains(item.Item, new[] { ItemType.H1, ItemType.V1 });
		bool row = item.Item == ItemType.H1;
		List<PuzzleNodeInstance> line = Enumerable.Range(1, 5).Select(i => row ? scene.Node(i, 5) : scene.Node(0, 5 - i)).ToList();

		scene.Tap(0, 5);
		scene.Settle();
		Assert.Null(item.SceneNode);
		Assert.All(line, n =>
		{
			Assert.Null(n.SceneNode);
			Assert.Equal(PuzzlePoppingMethod.ElimitateType.Item, n.PopMethod.PoppingType);
		});
	}

	[Fact]
	public void TwoAdjacentLineItemsMergeIntoACross()
	{
		TestGame.NewDevice();
		// Level 42 starts with a horizontal and a vertical line item at the top left.
		LevelScene scene = LevelScene.Start(42);
		Assert.Equal(2, scene.Group(0, 0).Count);
		List<PuzzleNodeInstance> column = Enumerable.Range(1, 5).Select(y => scene.Node(0, y)).ToList();
		PuzzleNodeInstance aside = scene.Node(1, 5);

		scene.Tap(0, 0);
		scene.Settle();
		// The merged cross clears column 0, which neither line alone reaches; the vertical line's column is spared.
		Assert.All(column, n =>
		{
			Assert.Null(n.SceneNode);
			Assert.Equal(ItemType.Merged_HV1, n.PopMethod.PoppingGroup.Trigger.Item);
		});
		Assert.NotNull(aside.SceneNode);
	}

	[Fact]
	public void BoostersChosenBeforeTheLevelAreOnTheBoardAtStart()
	{
		TestGame.NewDevice();
		GameLevelManager.Instance.SetGoLevelItem(401);
		GameLevelManager.Instance.SetGoLevelItem(402);
		LevelScene scene = LevelScene.Start(1);

		List<ItemType> items = scene.Board.GetItemBlocks().Select(b => b.StayingNode.Item).ToList();
		Assert.Equal(2, items.Count);
		Assert.Contains(ItemType.Area3, items);
		Assert.True(items.Contains(ItemType.H1) || items.Contains(ItemType.V1));
		// They are spent with this start.
		Assert.Empty(GameLevelManager.Instance.GoLevelItems);
	}

	[Fact]
	public void HammerPopsTheTappedNodeAndTakesOne_WithNoneLeftTheShopViewOpens()
	{
		TestGame.NewDevice();
		UserItemManager.Instance.AddItem(Hammer, 1);
		LevelScene scene = LevelScene.Start(1);
		PuzzleItemItem hammer = BattleItemButton(scene, Hammer, ItemType.Basic);
		// (2, 0) is a lone blue that a tap alone cannot pop.
		PuzzleNodeInstance target = scene.Node(2, 0);

		hammer.GetComponent<Button>().onClick.Invoke();
		Assert.True(scene.Main.IsPicking());
		scene.Tap(2, 0);
		Assert.Equal(0, UserItemManager.Instance.GetCount(Hammer));
		Assert.True(Host.RunUntil(() => target.SceneNode == null, 600));
		scene.Settle();
		Assert.Equal("0", hammer.Number.text);

		Assert.False(scene.BattleItem.gameObject.activeSelf);
		hammer.GetComponent<Button>().onClick.Invoke();
		Assert.False(scene.Main.IsPicking());
		Assert.True(scene.BattleItem.gameObject.activeSelf);
	}

	[Fact]
	public void PopsChargeThePetAndItsBarShowsIt()
	{
		TestGame.NewDevice();
		LevelScene scene = LevelScene.Start(1);
		Image bar = new GameObject("Bar").AddComponent<Image>();
		Host.SetField(scene.Main.AllyCD, "bar", bar);
		PuzzleMonster pet = scene.Board.GetAlly();
		Assert.Equal(0f, pet.GetSkillChargeRate());

		scene.Tap(0, 0);
		scene.Settle();
		Host.Step();
		Assert.InRange(pet.GetSkillChargeRate(), 0.01f, 0.99f);
		Assert.Equal(pet.GetSkillChargeRate(), bar.fillAmount);
	}

	[Fact]
	public void FullPetsSkillTurnsThePickedLineItemAndSpendsTheCharge_CancelKeepsIt()
	{
		TestGame.NewDevice();
		// Level 43 starts the pet full, with a horizontal line item at (0, 0).
		LevelScene scene = LevelScene.Start(43);
		PuzzleMonster pet = scene.Board.GetAlly();
		CharacterAnimControll cat = scene.Main.PetInstance;
		Assert.True(Host.RunUntil(() => cat.IsInReadySkillIdle(), 300));
		Assert.Equal(1f, pet.GetSkillChargeRate());

		scene.Main.TouchPet();
		Assert.True(scene.Main.IsPicking());
		scene.Main.TouchPet();
		Assert.False(scene.Main.IsPicking());
		Assert.Equal(1f, pet.GetSkillChargeRate());

		PuzzleNodeInstance item = scene.Node(0, 0);
		Assert.Equal(ItemType.H1, item.Item);
		Assert.True(Host.RunUntil(() => cat.IsInReadySkillIdle(), 300));
		scene.Main.TouchPet();
		scene.Tap(0, 0);
		Assert.True(Host.RunUntil(() => pet.GetSkillChargeRate() == 0f, 300));
		scene.Settle();
		Assert.Same(item, scene.Node(0, 0));
		Assert.Equal(ItemType.V1, item.Item);
	}
}
