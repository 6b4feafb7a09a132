using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

// Special nodes, obstacles and board features in levels 4-25, played through GameMain.
public class NodesTests
{
	/// <summary>
	/// Taps the node's current cell and waits for the board to settle.
	/// </summary>
	static void Tap(LevelScene scene, PuzzleNodeInstance node)
	{
		scene.Tap(node.StayingBlock.Coord.x, node.StayingBlock.Coord.y);
		scene.Settle();
	}

	/// <summary>
	/// A poppable group on the board with no node among the given ones or next to them.
	/// </summary>
	static PuzzleNodeInstance GroupAwayFrom(LevelScene scene, params PuzzleNodeInstance[] nodes)
	{
		for (int y = 0; y < scene.Board.Height; ++y)
			for (int x = 0; x < scene.Board.Width; ++x)
			{
				List<PuzzleNodeInstance> group = scene.Group(x, y);
				if (group.Count > 0 && !group.Any(n => nodes.Contains(n) || n.GetNeighbourNodes().Any(nodes.Contains)))
					return scene.Node(x, y);
			}
		return null;
	}

	static int TargetIndex(LevelScene scene, GameMain.TargetType type)
	{
		return scene.Main.Level.GetTargetIdx(type);
	}

	/// <summary>
	/// A skill of the given damage lands on the node, as the pet's cast pops its picked node.
	/// </summary>
	static void SkillHit(LevelScene scene, PuzzleNodeInstance node, int damage)
	{
		PuzzlePoppingMethod hit = node.CreatePoppingMethod(PuzzlePoppingMethod.ElimitateType.Skill);
		hit.Damage = damage;
		Assert.True(node.CanPop(hit));
		node.Pop(hit);
		scene.Settle();
	}

	[Fact]
	public void AHitHarderThanWhatIsLeftStillClearsAJamAFenceAndAHelmet()
	{
		TestGame.NewDevice();
		LevelScene scene = LevelScene.Start(22);
		int jams = scene.TargetLeft(TargetIndex(scene, GameMain.TargetType.Jam));
		SkillHit(scene, scene.Node(0, 3), 2);
		Assert.Equal(jams - 1, scene.TargetLeft(TargetIndex(scene, GameMain.TargetType.Jam)));

		TestGame.NewDevice();
		scene = LevelScene.Start(15);
		PuzzleState fence = scene.Node(1, 1).PuzzleStatus.First(s => s.State == PuzzleNodeInstance.NodeState.Fence);
		SkillHit(scene, scene.Node(1, 1), 2);
		Assert.True(fence.SceneState == null);

		// Level 47's helmet holds two hit points.
		TestGame.NewDevice();
		scene = LevelScene.Start(47);
		PuzzleState helmet = scene.Node(4, 3).PuzzleStatus[0];
		SkillHit(scene, scene.Node(4, 3), 3);
		Assert.True(helmet.SceneState == null);
	}

	[Fact]
	public void AnEggPopsOnlyWhenANeighbourGroupPops()
	{
		TestGame.NewDevice();
		LevelScene scene = LevelScene.Start(4);
		PuzzleNodeInstance egg = scene.Node(0, 1);
		Assert.Equal(PuzzleNodeInstance.NodeType.PopByNeighbour, egg.Type);
		int eggs = scene.TargetLeft(TargetIndex(scene, GameMain.TargetType.Egg));
		Assert.Empty(scene.Group(0, 1));

		Tap(scene, GroupAwayFrom(scene, egg));
		Assert.NotNull(egg.SceneNode);
		Assert.Same(egg, egg.StayingBlock.StayingNode);

		// The red pair above and beside it.
		PuzzleNodeInstance red = egg.GetNeighbourNodes().First(n => n.Value == PuzzleNodeInstance.NodeValue.Red && scene.Group(n.StayingBlock.Coord.x, n.StayingBlock.Coord.y).Count > 0);
		Tap(scene, red);
		Assert.Null(egg.SceneNode);
		Assert.Equal(eggs - 1, scene.TargetLeft(TargetIndex(scene, GameMain.TargetType.Egg)));
	}

	[Fact]
	public void AnIceNodeNeedsAPopBeforeItJoinsAGroup_ACakeLosesAHitPointPerNeighbourPop()
	{
		TestGame.NewDevice();
		LevelScene scene = LevelScene.Start(5);
		// Red ice at (0,1) beside a red node that has no other partner.
		Assert.Equal(PuzzleNodeInstance.NodeType.LockedNormal, scene.Node(0, 1).Type);
		Assert.Empty(scene.Group(1, 1));
		int ice = scene.TargetLeft(TargetIndex(scene, GameMain.TargetType.Ice));

		scene.Tap(0, 0);
		scene.Settle();
		PuzzleNodeInstance freed = scene.Node(0, 1);
		Assert.Equal(PuzzleNodeInstance.NodeType.Normal, freed.Type);
		Assert.Equal(PuzzleNodeInstance.NodeValue.Red, freed.Value);
		Assert.Contains(scene.Node(1, 1), scene.Group(0, 1));
		Assert.Equal(ice - 1, scene.TargetLeft(TargetIndex(scene, GameMain.TargetType.Ice)));

		// The cake at (4,4) with 2 hit points; the yellows at (3,3),(3,4) touch it, then the greens fall there.
		PuzzleNodeInstance cake = scene.Node(4, 4);
		Assert.Equal(2, cake.HitPoint);
		scene.Tap(3, 4);
		scene.Settle();
		Assert.Same(cake, scene.Node(4, 4));
		Assert.Equal(1, cake.HitPoint);
		Assert.Equal(PuzzleNodeInstance.NodeValue.Green, scene.Node(3, 4).Value);
		scene.Tap(3, 4);
		scene.Settle();
		Assert.Null(cake.SceneNode);
		Assert.Equal(0, scene.TargetLeft(TargetIndex(scene, GameMain.TargetType.Cake)));
	}

	[Fact]
	public void ChocolateSpreadsToANeighbourOnATurnWithNoChocolatePopped()
	{
		TestGame.NewDevice();
		LevelScene scene = LevelScene.Start(6);
		PuzzleNodeInstance chocolate = scene.Node(4, 4);
		Assert.Equal(PuzzleNodeInstance.NodeType.LockedExpanding, chocolate.Type);
		Tap(scene, GroupAwayFrom(scene, chocolate));
		var neighbours = chocolate.GetNeighbourNodes();
		Assert.Single(neighbours, n => n.Type == PuzzleNodeInstance.NodeType.LockedExpanding);
		Assert.NotNull(neighbours.First(n => n.Type == PuzzleNodeInstance.NodeType.LockedExpanding).SceneNode);
	}

	[Fact]
	public void ABombEndsTheLevelWhenItsLifeRunsOut()
	{
		TestGame.NewDevice();
		LevelScene scene = LevelScene.Start(8);
		PuzzleNodeInstance bomb = scene.Node(4, 4);
		Assert.Contains(bomb.PuzzleStatus, s => s.State == PuzzleNodeInstance.NodeState.Bomb);
		Tap(scene, GroupAwayFrom(scene, bomb));
		Assert.True(scene.Main.IsGameRunning());
		Tap(scene, GroupAwayFrom(scene, bomb));
		Assert.False(scene.Main.IsGameRunning());
		Assert.False(scene.Main.Level.TrueForWin);
		Assert.Equal(18, scene.MovesLeft);
		Assert.True(Host.RunUntil(() => scene.PlusStep.gameObject.activeSelf, 300));
	}

	[Fact]
	public void ACollectibleReachingTheBottomCountsTowardsItsTarget()
	{
		TestGame.NewDevice();
		LevelScene scene = LevelScene.Start(9);
		PuzzleNodeInstance spice = scene.Node(0, 2);
		Assert.Equal(PuzzleNodeInstance.NodeType.DropCollect, spice.Type);
		int spices = scene.TargetLeft(TargetIndex(scene, GameMain.TargetType.Spice));
		// The blue pair under it; the spice falls onto the bottom row and leaves there.
		scene.Tap(0, 4);
		scene.Settle();
		Assert.Null(spice.SceneNode);
		Assert.Equal(spices - 1, scene.TargetLeft(TargetIndex(scene, GameMain.TargetType.Spice)));
	}

	[Fact]
	public void ABeltMovesItsNodesAtTheEndOfATurn()
	{
		TestGame.NewDevice();
		LevelScene scene = LevelScene.Start(10);
		// A loop (0,3) → (1,3) → (1,4) → (0,4) → (0,3); the tapped greens at (3,0),(3,1) are off it.
		PuzzleNodeInstance[] onBelt = { scene.Node(0, 3), scene.Node(1, 3), scene.Node(1, 4), scene.Node(0, 4) };
		scene.Tap(3, 0);
		scene.Settle();
		Assert.Same(onBelt[0], scene.Node(1, 3));
		Assert.Same(onBelt[1], scene.Node(1, 4));
		Assert.Same(onBelt[2], scene.Node(0, 4));
		Assert.Same(onBelt[3], scene.Node(0, 3));
		Assert.True(Host.RunUntil(() => onBelt.All(n => n.IsInState(GamePuzzleNodeFSM.StateUniqueId.Idle)), 300));
		Assert.Equal(onBelt[0].StayingBlock.GetNodePosition() + onBelt[0].SceneNode.GetStayingOffset(), onBelt[0].SceneNode.transform.position);
	}

	[Fact]
	public void ABoardWithNoPoppableGroupIsFoundDead_TheLastMoveEndsWithoutAnOffer()
	{
		TestGame.NewDevice();
		LevelScene scene = LevelScene.Start(11);
		Assert.Equal(PuzzleSceneInstance.PanNodeState.Alive, scene.Board.CheckPanNodeState(false));
		// The reds leave a green/blue checkerboard and nothing falls in.
		scene.Tap(0, 0);
		scene.Settle();
		Assert.Equal(PuzzleSceneInstance.PanNodeState.Dead, scene.Board.CheckPanNodeState(false));
		Assert.True(Host.RunUntil(() => scene.Fail.gameObject.activeSelf, 600));
		Assert.False(scene.PlusStep.gameObject.activeSelf);
	}

	[Fact]
	public void AMoleComesOutOfAnEmptyHole_TwoNeighbourPopsTakeIt_AnElephantStealsANodeAndStays()
	{
		TestGame.NewDevice();
		LevelScene scene = LevelScene.Start(12);
		// The hole at (2,0) starts empty and nothing falls into it; the red pair beside it.
		Assert.Null(scene.Node(2, 0));
		int moles = scene.TargetLeft(TargetIndex(scene, GameMain.TargetType.Mole));
		scene.Tap(0, 0);
		scene.Settle();
		PuzzleNodeInstance mole = scene.Node(2, 0);
		Assert.Equal(PuzzleNodeInstance.NodeType.Mole, mole.Type);
		Assert.Equal(2, mole.HitPoint);

		scene.Tap(0, 0);
		scene.Settle();
		Assert.Same(mole, scene.Node(2, 0));
		Assert.Equal(1, mole.HitPoint);
		scene.Tap(0, 0);
		scene.Settle();
		Assert.Null(mole.SceneNode);
		Assert.Equal(moles - 1, scene.TargetLeft(TargetIndex(scene, GameMain.TargetType.Mole)));
		// The empty hole brings the next one up.
		Assert.Equal(PuzzleNodeInstance.NodeType.Mole, scene.Node(2, 0).Type);

		// The elephant at (3,4) acts on its fourth untouched turn: it takes a node and stays.
		PuzzleNodeInstance elephant = scene.Node(3, 4);
		for (int i = 0; i < 6 && !elephant.IsLocked(); ++i)
		{
			scene.Tap(0, 0);
			scene.Settle();
		}
		Assert.True(elephant.IsLocked());
		PuzzleNodeInstance stolen = scene.Board.PuzzleBlocks.Cast<PuzzleBlockInstance>().Select(b => b.StayingNode)
			.First(n => n != null && n != elephant && n.IsLocked());
		Assert.True(Host.RunUntil(() => stolen.SceneNode == null && !elephant.IsLocked(), 300));
		Assert.Same(elephant, scene.Node(3, 4));
		Assert.Equal(1, scene.TargetLeft(TargetIndex(scene, GameMain.TargetType.Elephant)));
	}

	[Fact]
	public void APlantIsHitOncePerTurnAtItsCellInUse_AtZeroItLeavesAndCounts()
	{
		TestGame.NewDevice();
		LevelScene scene = LevelScene.Start(13);
		// The plant's head at (4,1) and its sub nodes down to (4,4); the bottom cell is the one in use.
		PuzzleNodeInstance plant = scene.Node(4, 1);
		Assert.Equal(PuzzleNodeInstance.NodeType.Plant, plant.Type);
		Assert.IsType<PuzzleSubNode>(scene.Node(4, 4));
		Assert.Equal(4, plant.HitPoint);
		// The yellow pair beside (4,3) and (4,4), then the greens that fall there.
		scene.Tap(3, 4);
		scene.Settle();
		Assert.Equal(3, plant.HitPoint);
		scene.Tap(3, 4);
		scene.Settle();
		Assert.Equal(2, plant.HitPoint);
		// The blue column touches every cell: one hit this turn.
		scene.Tap(3, 4);
		scene.Settle();
		Assert.Equal(1, plant.HitPoint);
		Assert.Same(plant, scene.Node(4, 1));
		// Then the head itself.
		scene.Tap(3, 1);
		scene.Settle();
		Assert.Null(plant.SceneNode);
		Assert.Equal(0, scene.TargetLeft(TargetIndex(scene, GameMain.TargetType.Plant)));
	}

	[Fact]
	public void APigIsPoppedOnlyByAnItem()
	{
		TestGame.NewDevice();
		LevelScene scene = LevelScene.Start(14);
		PuzzleNodeInstance pig = scene.Node(2, 2);
		PuzzleNodeInstance locked = scene.Node(4, 4);
		Assert.Equal(PuzzleNodeInstance.NodeType.PoppenByItem, pig.Type);
		Assert.Equal(PuzzleNodeInstance.NodeType.PoppenByItemLocked, locked.Type);
		// The yellow pair beside it pops; the pig stays.
		scene.Tap(3, 2);
		scene.Settle();
		Assert.NotNull(pig.SceneNode);
		Assert.Same(pig, scene.Node(2, 2));
		Assert.Same(locked, scene.Node(4, 4));
		// The line item in its row takes it.
		scene.Tap(1, 2);
		scene.Settle();
		Assert.Null(pig.SceneNode);
		Assert.Equal(0, scene.TargetLeft(TargetIndex(scene, GameMain.TargetType.Pig)));
	}

	[Fact]
	public void AFenceTakesTheHitOfItsNodesGroupOnce()
	{
		TestGame.NewDevice();
		LevelScene scene = LevelScene.Start(15);
		PuzzleNodeInstance fenced = scene.Node(1, 1);
		Assert.Contains(fenced.PuzzleStatus, s => s.State == PuzzleNodeInstance.NodeState.Fence && s.Life == 1);
		int blues = scene.TargetLeft(TargetIndex(scene, GameMain.TargetType.Blue));
		// The blue pair (1,1),(2,1): the free blue goes, the fenced one loses its fence and stays.
		scene.Tap(2, 1);
		scene.Settle();
		Assert.Same(fenced, scene.Node(1, 1));
		Assert.NotNull(fenced.SceneNode);
		Assert.True(fenced.PuzzleStatus.All(s => s.State != PuzzleNodeInstance.NodeState.Fence || s.Life <= 0));
		Assert.Equal(blues - 1, scene.TargetLeft(TargetIndex(scene, GameMain.TargetType.Blue)));
	}

	[Fact]
	public void AUniversalNodePopsWithAGroupBesideIt_NotByATapOnIt()
	{
		TestGame.NewDevice();
		LevelScene scene = LevelScene.Start(24);
		// The universal node at (0,4), the blue pair (1,4),(2,4) beside it.
		PuzzleNodeInstance universal = scene.Node(0, 4);
		Assert.Equal(PuzzleNodeInstance.NodeType.Universal, universal.Type);
		Tap(scene, universal);
		Assert.Same(universal, scene.Node(0, 4));
		Assert.Equal(20, scene.MovesLeft);
		scene.Tap(1, 4);
		scene.Settle();
		Assert.Null(universal.SceneNode);
	}

	[Fact]
	public void AGeneratorDrawsItsPresetSequence_EachRunAsOftenAsItsWeightSays()
	{
		TestGame.NewDevice();
		LevelScene scene = LevelScene.Start(32);
		// The red triple at the foot of column 4; its generator plays red once, then blue-green.
		scene.Tap(4, 4);
		scene.Settle();
		Assert.Equal(PuzzleNodeInstance.NodeValue.Red, scene.Node(4, 2).Value);
		Assert.Equal(PuzzleNodeInstance.NodeValue.Blue, scene.Node(4, 1).Value);
		Assert.Equal(PuzzleNodeInstance.NodeValue.Green, scene.Node(4, 0).Value);
	}

	[Fact]
	public void ACellUnderATeleportExitIsFedThroughTheTeleport_NoNeighbourSlidesIn()
	{
		TestGame.NewDevice();
		LevelScene scene = LevelScene.Start(31);
		// The teleport from (2,1) over the closed (2,2) to (2,3); the greens at (2,3),(2,4),(1,4) go.
		PuzzleNodeInstance sent = scene.Node(2, 1), beside = scene.Node(3, 3);
		scene.Tap(2, 4);
		scene.Settle();
		Assert.Same(sent, scene.Node(2, 4));
		Assert.Same(beside, scene.Node(3, 3));
	}

	[Fact]
	public void IceWithTwoHitPointsHoldsOneNeighbourPop()
	{
		TestGame.NewDevice();
		LevelScene scene = LevelScene.Start(35);
		PuzzleNodeInstance ice = scene.Node(0, 1);
		Assert.Equal(2, ice.HitPoint);
		int left = scene.TargetLeft(TargetIndex(scene, GameMain.TargetType.Ice));
		scene.Tap(0, 0);
		scene.Settle();
		Assert.Same(ice, scene.Node(0, 1));
		Assert.Equal(1, ice.HitPoint);
		Assert.Equal(left, scene.TargetLeft(TargetIndex(scene, GameMain.TargetType.Ice)));
		// The yellow pair beside it breaks it into a free red.
		scene.Tap(1, 1);
		scene.Settle();
		Assert.Equal(PuzzleNodeInstance.NodeType.Normal, scene.Node(0, 1).Type);
		Assert.Equal(left - 1, scene.TargetLeft(TargetIndex(scene, GameMain.TargetType.Ice)));
	}

	[Fact]
	public void AFullOpenBeltBringsItsLastNodeBackToTheEntry()
	{
		TestGame.NewDevice();
		// The bottom row is a full belt from (0,4) out to the right of (4,4), where nothing lies.
		LevelScene scene = LevelScene.Start(34);
		PuzzleNodeInstance[] onBelt = Enumerable.Range(0, 5).Select(x => scene.Node(x, 4)).ToArray();
		scene.Tap(1, 1);
		scene.Settle();
		Assert.Equal(new[] { onBelt[4], onBelt[0], onBelt[1], onBelt[2], onBelt[3] }, Enumerable.Range(0, 5).Select(x => scene.Node(x, 4)));
	}

	[Fact]
	public void ACalabashLosesAHitPointPerPopOfItsColour_AtZeroItLeavesAndCounts()
	{
		TestGame.NewDevice();
		LevelScene scene = LevelScene.Start(19);
		// The red calabash at (0,4) with 2 hit points: the blue pair beside it misses it.
		PuzzleNodeInstance calabash = scene.Node(0, 4);
		Assert.Equal(PuzzleNodeInstance.NodeType.Calabash, calabash.Type);
		scene.Tap(1, 4);
		scene.Settle();
		Assert.Equal(2, calabash.HitPoint);
		// The red pair above: one hit, and it stays.
		scene.Tap(0, 3);
		scene.Settle();
		Assert.Same(calabash, scene.Node(0, 4));
		Assert.NotNull(calabash.SceneNode);
		Assert.Equal(1, calabash.HitPoint);
		// The line item in its row takes the last one.
		scene.Tap(3, 4);
		scene.Settle();
		Assert.Null(calabash.SceneNode);
		Assert.Equal(0, scene.TargetLeft(TargetIndex(scene, GameMain.TargetType.Calabash)));
	}

	[Fact]
	public void AnEmptiedBucketPutsThreeComboNodesOfItsColourOnTheBoardAndRefills()
	{
		TestGame.NewDevice();
		LevelScene scene = LevelScene.Start(21);
		// The red bucket at (0,4) has one hit left; the red pair above it.
		PuzzleNodeInstance bucket = scene.Node(0, 4);
		Assert.Equal(PuzzleNodeInstance.NodeType.Bucket, bucket.Type);
		scene.Tap(0, 3);
		scene.Settle();
		Assert.True(Host.RunUntil(() => bucket.HitPoint == 3, 600));
		Host.RunFor(1f);
		var combos = scene.Board.PuzzleBlocks.Select(b => b.StayingNode).Where(n => n != null && n.IsComboNode()).ToList();
		Assert.Equal(3, combos.Count);
		Assert.All(combos, n => Assert.Equal(PuzzleNodeInstance.NodeValue.Red, n.Value));
		Assert.Same(bucket, scene.Node(0, 4));
	}

	[Fact]
	public void AComboJumpToTheClosestGreenTakesTheOneStraightBelow()
	{
		TestGame.NewDevice();
		// Level 1: a red at (1,0), a green straight below it at (1,1) and one at (2,2).
		LevelScene scene = LevelScene.Start(1);
		Assert.True(GamePuzzleComboNode.RandomAComboNode(scene.Node(1, 0).StayingBlock.SceneBlock, PuzzleNodeInstance.NodeValue.Green,
			PuzzleNodeInstance.NodeValue.Green, GamePuzzleComboNode.RandomType.Closest));
		Assert.True(Host.RunUntil(() => scene.Node(1, 1).IsComboNode(), 300));
		Assert.False(scene.Node(2, 2).IsComboNode());
	}

	[Fact]
	public void AJamBoxLosesItsJamToANeighbourPop_AndIsNoBomb()
	{
		TestGame.NewDevice();
		LevelScene scene = LevelScene.Start(22);
		// The jam box at (0,4) (BombLife 3: its picture); the blue pair beside it takes its jam.
		PuzzleNodeInstance box = scene.Node(0, 4);
		Assert.Equal(PuzzleNodeInstance.NodeType.JamBox, box.Type);
		int jams = scene.TargetLeft(TargetIndex(scene, GameMain.TargetType.Jam));
		scene.Tap(1, 4);
		scene.Settle();
		Assert.Equal(jams - 1, scene.TargetLeft(TargetIndex(scene, GameMain.TargetType.Jam)));
		Assert.Same(box, scene.Node(0, 4));
		// Two more turns away from it: the game goes on.
		for (int i = 0; i < 2; ++i)
			Tap(scene, GroupAwayFrom(scene, box));
		Assert.True(scene.Main.IsGameRunning());
		Assert.Same(box, scene.Node(0, 4));
	}
}
