using System.Collections.Generic;

/// <summary>
/// A locker (cake, ice, calabash): it holds its block, cannot be tapped or linked, and loses a hit
/// point to every neighbour or item pop; the view drops it out at zero. With a colour, only
/// neighbour pops of that colour (or none) reach it, except ice, which any pop breaks.
/// </summary>
public class PuzzleLockerNodeNoneColor : PuzzleNodeInstance
{
	public PuzzleLockerNodeNoneColor(NodeKey key, PuzzleBlock block, List<PuzzleBlock> subBlocks) : base(key, block, subBlocks)
	{
		if (HitPoint <= 0)
			HitPoint = 1;
	}

	public override bool Popable(PuzzlePoppingMethod popMethod)
	{
		// Not by a tap on it; a tapped group's pop still reaches it as a neighbour.
		return popMethod.PoppingType != PuzzlePoppingMethod.ElimitateType.PlayerClick || popMethod.NeighbourPopNode != null;
	}

	public override bool PoppableByNeighbour(PuzzlePoppingMethod popMethod)
	{
		if (Type != NodeType.LockedNormal && Value != NodeValue.None && popMethod.Value != NodeValue.None && popMethod.Value != Value)
			return false;
		return Popable(popMethod);
	}

	protected override void DoPop(PuzzlePoppingMethod method)
	{
		DoDamage(method.Damage);
		if (HitPoint < 0)
			HitPoint = 0;
		// Coloured ice breaks off: it counts, and a free node of its colour stays on the block.
		if (HitPoint == 0 && Type == NodeType.LockedNormal && Value != NodeValue.None && StayingBlock != null && GameMain.Instance != null)
		{
			GameMain.Instance.PreNodeDropOut(this);
			GameMain.Instance.OnNodeDropOut(this);
			var key = new NodeKey();
			key.Prop.Value = Value;
			key.Force = true;
			StayingBlock.ExecuteKey(key);
			return;
		}
		// A cake's view shows each hit itself; other views (ice, calabash) only pop at zero.
		if (HitPoint > 0 && !(SceneNode is GamePuzzleNodeCake))
			return;
		base.DoPop(method);
	}

	public override bool CanDrop()
	{
		return false;
	}

	public override bool CanGenerateItem()
	{
		return false;
	}

	public override bool IsSpeciallyNode()
	{
		return true;
	}
}
