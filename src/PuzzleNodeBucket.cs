using System.Collections.Generic;

/// <summary>
/// A bucket: never tapped or linked; a neighbour pop of its colour (or of none) is a hit, which its
/// view takes (three hits empty it into combo nodes, then it refills).
/// </summary>
public class PuzzleNodeBucket : PuzzleNodeInstance
{
	public PuzzleNodeBucket(NodeKey key, PuzzleBlock block, List<PuzzleBlock> subBlocks) : base(key, block, subBlocks)
	{
		if (HitPoint <= 0)
			HitPoint = 3;
	}

	public override bool PoppableByNeighbour(PuzzlePoppingMethod popMethod)
	{
		return Popable(popMethod) && (popMethod.Value == Value || popMethod.Value == NodeValue.None);
	}

	public override bool IsSpeciallyNode()
	{
		return true;
	}
}
