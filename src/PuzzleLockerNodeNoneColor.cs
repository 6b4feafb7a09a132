using System.Collections.Generic;

/// <summary>
/// A locker (cake, ice, calabash): it holds its block, cannot be tapped or linked, and loses a hit
/// point to every neighbour or item pop; the view drops it out at zero. With a colour, only
/// neighbour pops of that colour (or none) reach it.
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
		return popMethod.PoppingType != PuzzlePoppingMethod.ElimitateType.PlayerClick;
	}

	public override bool PoppableByNeighbour(PuzzlePoppingMethod popMethod)
	{
		if (Value != NodeValue.None && popMethod.Value != NodeValue.None && popMethod.Value != Value)
			return false;
		return Popable(popMethod);
	}

	protected override void DoPop(PuzzlePoppingMethod method)
	{
		DoDamage(method.Damage);
		if (HitPoint < 0)
			HitPoint = 0;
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
