/*
 * A one-hit neighbour-popped node that answers only neighbour pops of its own colour or of no
 * colour.
 */
using System.Collections.Generic;

/// <summary>
/// 1 hp to match neighbor color
/// </summary>
public class PuzzleNodePopColorNeighbour : PuzzleNodePopByNeighbour
{
    public PuzzleNodePopColorNeighbour(NodeKey key, PuzzleBlock block, List<PuzzleBlock> subBlocks) : base(key, block, subBlocks)
    {
        HitPoint = 1;
    }

    public override bool PoppableByNeighbour(PuzzlePoppingMethod popMethod)
    {
        // A colourless pop (None) matches whatever colour this node has.
        return Popable(popMethod) && (popMethod.Value == Value || popMethod.Value == NodeValue.None);
    }
}
