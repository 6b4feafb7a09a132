/*
 * A wildcard node that takes on the colour of a normal node it is linked to, and can't be popped
 * by a player click it triggered itself.
 */
using System.Collections.Generic;


public class PuzzleNodeUniversal : PuzzleNodeInstance
{
    public PuzzleNodeUniversal(NodeKey key, PuzzleBlock block, List<PuzzleBlock> subBlocks) : base(key, block, subBlocks)
    {
        Value = NodeValue.None;
    }

    public override bool IsNormalNode()
    {
        // Counts as normal only after ContinuousTo has given it a colour.
        return Value != NodeValue.None;
    }

    public override bool Popable(PuzzlePoppingMethod method)
    {
        // && binds before ||: a PlayerClick pop is allowed only with a group whose trigger is
        // another node; every other pop type is allowed.
        return method.PoppingType != PuzzlePoppingMethod.ElimitateType.PlayerClick || method.PoppingGroup != null && method.PoppingGroup.Trigger != this;
    }

    public override bool ContinuousTo(PuzzleNodeInstance node)
    {
        // The colour is adopted before the base check, so that check already sees the new value.
        if (node.IsNormalNode())
            Value = node.Value;
        return base.ContinuousTo(node) && node.IsNormalNode();
    }
}
