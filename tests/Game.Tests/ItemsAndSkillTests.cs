using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using ItemType = PuzzleNodeInstance.ItemType;

// Items and boosters in a level, and the pet's skill.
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

	static List<PuzzleNodeInstance> Nodes(LevelScene scene, System.Func<int, int, bool> where)
	{
		var list = new List<PuzzleNodeInstance>();
		for (int y = 0; y < scene.Board.Height; ++y)
			for (int x = 0; x < scene.Board.Width; ++x)
				if (where(x, y))
					list.Add(scene.Node(x, y));
		return list;
	}

	[Fact]
	public void MergedAreasBlastFiveByFive_TwoAllsClearTheBoard_AnAllWithAnItemTakesItsColour()
	{
		TestGame.NewDevice();
		// Level 44: two area items side by side at (3, 3) and (4, 3) on a 7x7 board.
		LevelScene scene = LevelScene.Start(44);
		List<PuzzleNodeInstance> inside = Nodes(scene, (x, y) => x >= 1 && x <= 5 && y >= 1 && y <= 5);
		List<PuzzleNodeInstance> outside = Nodes(scene, (x, y) => x == 0 || x == 6 || y == 0 || y == 6);
		scene.Tap(3, 3);
		scene.Settle();
		Assert.All(inside, n => Assert.Null(n.SceneNode));
		Assert.All(outside, n => Assert.NotNull(n.SceneNode));
		Assert.Equal(ItemType.Merged_Area5, inside[0].PopMethod.PoppingGroup.Trigger.Item);

		// Level 45: two Alls at the top left.
		UnityEngine.Object.Destroy(scene.Root);
		scene = LevelScene.Start(45);
		List<PuzzleNodeInstance> all = Nodes(scene, (x, y) => true);
		scene.Tap(0, 0);
		scene.Settle();
		Assert.All(all, n => Assert.Null(n.SceneNode));

		// Level 46: a red All beside a blue line item; the blue nodes go, a red one stays.
		UnityEngine.Object.Destroy(scene.Root);
		scene = LevelScene.Start(46);
		List<PuzzleNodeInstance> blues = Nodes(scene, (x, y) => y > 0 && scene.Node(x, y).Value == PuzzleNodeInstance.NodeValue.Blue);
		PuzzleNodeInstance red = scene.Node(5, 5);
		scene.Tap(0, 0);
		scene.Settle();
		Assert.All(blues, n => Assert.Null(n.SceneNode));
		Assert.NotNull(red.SceneNode);
	}

	static T PickerButton<T>(LevelScene scene) where T : PuzzleItemPicker
	{
		var go = new GameObject(typeof(T).Name);
		go.SetActive(false);
		go.transform.SetParent(scene.Main.PuzzleItems, false);
		go.AddComponent<Button>();
		new GameObject("Particle").AddComponent<ParticleSystem>().transform.SetParent(go.transform, false);
		T item = go.AddComponent<T>();
		go.SetActive(true);
		return item;
	}

	[Fact]
	public void StepItemAddsFiveMoves_ResetItemDealsTheColoursAgain()
	{
		TestGame.NewDevice();
		LevelScene scene = LevelScene.Start(1);
		int moves = scene.MovesLeft;
		PickerButton<PuzzleItemStep>(scene).GetComponent<Button>().onClick.Invoke();
		Assert.Equal(moves + 5, scene.MovesLeft);

		UnityEngine.Object.Destroy(scene.Root);
		scene = LevelScene.Start(1);
		List<PuzzleNodeInstance.NodeValue> before = Nodes(scene, (x, y) => true).Select(n => n.Value).ToList();
		PickerButton<PuzzleItemResetPuzzle>(scene).GetComponent<Button>().onClick.Invoke();
		scene.Settle();
		List<PuzzleNodeInstance.NodeValue> after = Nodes(scene, (x, y) => true).Select(n => n.Value).ToList();
		Assert.NotEqual(before, after);
		Assert.Equal(before.OrderBy(v => v), after.OrderBy(v => v));
	}

	[Fact]
	public void SkillTilesAndMarksInPlay()
	{
		TestGame.NewDevice();
		// The fire's spread picks a neighbour at random; this draw keeps it off the row of tiles.
		UnityEngine.Random.InitState(3);
		// Level 47: a freeze beside a red pair, a row of ash, blocker, water gun and a helmeted red
		// behind a line item, a fire mark and a poison mark that lasts one turn.
		LevelScene scene = LevelScene.Start(47);
		PuzzleNodeInstance frozen = scene.Node(1, 1);
		PuzzleNodeInstance poisoned = scene.Node(5, 5);
		List<PuzzleNodeInstance> tiles = new[] { 1, 2, 3 }.Select(x => scene.Node(x, 3)).ToList();
		PuzzleNodeInstance helmeted = scene.Node(4, 3);

		// The pair's pop hits the freeze, which clears itself at the turn's end; the fire spreads
		// and the poison's turn runs out.
		scene.Tap(0, 1);
		scene.Settle();
		Assert.Null(frozen.SceneNode);
		Assert.Equal(PuzzlePoppingMethod.ElimitateType.SelfPop, frozen.PopMethod.PoppingType);
		Assert.Equal(2, Nodes(scene, (x, y) => scene.Node(x, y) != null && scene.Node(x, y).Type == PuzzleNodeInstance.NodeType.Fire).Count);
		Assert.Null(poisoned.SceneNode);

		// The line item's row: the tiles stand, the helmet takes the hit and holds.
		PuzzleNodeInstance last = scene.Node(5, 3);
		scene.Tap(0, 3);
		scene.Settle();
		Assert.Null(last.SceneNode);
		Assert.Equal(tiles, new[] { 1, 2, 3 }.Select(x => scene.Node(x, 3)));
		Assert.Same(helmeted, scene.Node(4, 3));
		Assert.Equal(1, ((PuzzleStateHelmet)helmeted.PuzzleStatus[0]).Hp);
	}
}
