/*
 * An ordinary coloured node that counts as normal unless one of its statuses overrides this, and
 * links into a click group only with another normal node of the same colour when both can be
 * popped.
 */
using System.Collections.Generic;


public class PuzzleNodeNormal : PuzzleNodeInstance
{
    public PuzzleNodeNormal(NodeKey key, PuzzleBlock block, List<PuzzleBlock> subBlocks) : base(key, block, subBlocks)
    {
    }

    public override bool IsNormalNode()
    {
        // One status whose OverrideNormalFlag is true is enough to make the node non-normal.
        for (int i = 0; i < PuzzleStatus.Count; ++i)
        {
            if (PuzzleStatus[i].OverrideNormalFlag())
                return false;
        }

        return true;
    }

    public override bool CanPopDirty()
    {
        return true;
    }

    public override bool IsSpeciallyNode()
    {
        // A fenced node counts as special.
        return HaveFence();
    }

    public override bool ContinuousTo(PuzzleNodeInstance node)
    {
        return node.IsNormalNode() && Value == node.Value && node.CanBePopped() && CanBePopped();
    }
}
