/*
 * A colourless special node removed only by Item, PuzzleItem or Skill pops; it never produces an
 * item and, unlike PopByItem, can't drop, so it stays in its block.
 */
using System.Collections.Generic;
using UnityEngine;

public class PuzzleNodePopByItemLocked : PuzzleNodeInstance
{
    public PuzzleNodePopByItemLocked(NodeKey key, PuzzleBlock block, List<PuzzleBlock> subBlocks) : base(key, block, subBlocks)
    {
        // The colour is cleared whatever the key holds, so colour-based matches never include it.
        Value = NodeValue.None;
    }

    public override bool CanGenerateItem()
    {
        return false;
    }

    public override bool IsNormalNode()
    {
        return false;
    }

    public override bool IsSpeciallyNode()
    {
        return true;
    }

    public override bool CanDrop()
    {
        return false;
    }

    public override bool Popable(PuzzlePoppingMethod popMethod)
    {
        // Every other pop type, player clicks included, leaves the node in place.
        return popMethod.PoppingType == PuzzlePoppingMethod.ElimitateType.Item ||
               popMethod.PoppingType == PuzzlePoppingMethod.ElimitateType.PuzzleItem ||
               popMethod.PoppingType == PuzzlePoppingMethod.ElimitateType.Skill;
    }
}
