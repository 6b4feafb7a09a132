/*
 * A colourless special node that no colour match includes: only Item, PuzzleItem and Skill pops
 * remove it, and it never produces an item.
 */
using System.Collections.Generic;


public class PuzzleNodePopByItem : PuzzleNodeInstance
{
    public PuzzleNodePopByItem(NodeKey key, PuzzleBlock block, List<PuzzleBlock> subBlocks) : base(key, block, subBlocks)
    {
        // The colour is forced to None whatever the key holds.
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

    public override bool Popable(PuzzlePoppingMethod popMethod)
    {
        // Player clicks and every other pop type are rejected.
        return popMethod.PoppingType == PuzzlePoppingMethod.ElimitateType.Item ||
               popMethod.PoppingType == PuzzlePoppingMethod.ElimitateType.PuzzleItem ||
               popMethod.PoppingType == PuzzlePoppingMethod.ElimitateType.Skill;
    }
}
