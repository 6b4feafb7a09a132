using System.Collections.Generic;

/// <summary>
/// A mole (or elephant) out of its hole: it stays on its block, is hit by taps on neighbours and
/// by items, and its view counts the hits.
/// </summary>
public class PuzzleCharacterNodeMole : PuzzleNodeInstance
{
	public PuzzleCharacterNodeMole(NodeKey key, PuzzleBlock block, List<PuzzleBlock> subBlocks) : base(key, block, subBlocks)
	{
	}

	public override bool Popable(PuzzlePoppingMethod popMethod)
	{
		// Not by a tap on it; a tapped group's pop still reaches it as a neighbour.
		return popMethod.PoppingType != PuzzlePoppingMethod.ElimitateType.PlayerClick || popMethod.NeighbourPopNode != null;
	}

	public override bool PoppableByNeighbour(PuzzlePoppingMethod popMethod)
	{
		return Popable(popMethod);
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
