/*
 * A colourless locker node whose hit points come from its key and which reports that it blocks
 * props.
 */
using System.Collections.Generic;


public class PuzzleNodePropBlocker : PuzzleLockerNodeNoneColor
{
    public PuzzleNodePropBlocker(NodeKey key, PuzzleBlock block, List<PuzzleBlock> subBlocks) : base(key, block, subBlocks)
    {
        // Hit points come from the key, so one blocker may need several hits.
        HitPoint = key.Prop.HitPoint;
        Value = NodeValue.None;
    }

    public override bool CanBlockProp()
    {
        return true;
    }
}
