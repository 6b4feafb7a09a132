/*
 * A one-hit neighbour-popped node with no behaviour beyond its base.
 */
using System.Collections.Generic;

public class PuzzleNodePopToCombo : PuzzleNodePopByNeighbour
{
    public PuzzleNodePopToCombo(NodeKey key, PuzzleBlock block, List<PuzzleBlock> subBlocks) : base(key, block, subBlocks)
    {
        HitPoint = 1;
    }
}
