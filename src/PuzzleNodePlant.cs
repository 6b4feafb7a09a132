/*
 * A plant covering four blocks: the head node plus three PuzzleSubNode parts on the following
 * blocks, to the right for H1 and downward for any other item type. HitPoint picks which segment
 * is exposed; at 1 HP any pop counts, otherwise only an Item pop whose group covers the exposed
 * segment. A per-turn flag allows one effective pop per turn and is cleared in OnPuzzleEnd, and
 * dying kills every sub-node before the head.
 */
using System.Collections.Generic;
using UnityEngine;


public class PuzzleNodePlant : PuzzleNodeInstance
{
    /// <summary>
    /// Set by Pop and PopFromSubNode and reset in OnPuzzleEnd; while set, both pop methods return
    /// at once.
    /// </summary>
    private bool bHavePoppedThisTurn;
    /// <summary>
    /// Blocks covered including the head, so the constructor makes PlantLenght - 1 = 3 sub-nodes.
    /// </summary>
    private const int PlantLenght = 4;
    private PuzzleNodeInstance.ItemType type;
    private List<PuzzleSubNode> mSubNodes = new List<PuzzleSubNode>();

    public PuzzleNodePlant(PuzzleNodeInstance.NodeKey key, PuzzleBlock block, List<PuzzleBlock> subBlocks) : base(key, block, subBlocks)
    {
        HitPoint = key.Prop.HitPoint;
        // Only H1 grows rightward; every other item type grows downward.
        var dir = key.Prop.Item == PuzzleNodeInstance.ItemType.H1 ? PuzzleScene.PuzzleDir.Right : PuzzleScene.PuzzleDir.Down;
        type = key.Prop.Item;
        var next = block.GetCoordNeighbour(dir);
        for (int i = 1; i < PlantLenght; ++i)
        {
            var sub = new PuzzleNodeInstance.NodeKey();
            sub.Prop.Type = PuzzleNodeInstance.NodeType.None;
            // i (1 to 3) is the sub-node's distance from the head and matches its index + 1 in
            // mSubNodes.
            var subNode = new PuzzleSubNode(sub, next, this, i);
            next.BindNode(subNode);
            next.Stay(subNode);

            mSubNodes.Add(subNode);
            next = next.GetCoordNeighbour(dir);
        }
    }

    public override bool CanPop(PuzzlePoppingMethod popMethod)
    {
        // PuzzleItem pops skip the hit-point check; every other type also needs HitPoint == 1.
        if(popMethod.PoppingType == PuzzlePoppingMethod.ElimitateType.PuzzleItem)
            return base.CanPop(popMethod);
        else
            return (HitPoint == 1 && base.CanPop(popMethod));
    }

    /// <summary>
    /// Lets a sub-node ask about poppability without the HitPoint == 1 rule that CanPop adds.
    /// </summary>
    public bool CanPopFromSubNode(PuzzlePoppingMethod popMethod)
    {
        return base.CanPop(popMethod);
    }

    public override void Die()
    {
        foreach (var subNode in mSubNodes)
        {
            subNode.Die();
        }
        base.Die();
    }

    public override bool CanPopNeighbour(PuzzlePoppingMethod popMethod)
    {
        return false;
    }

    public override bool CanDrop()
    {
        return false;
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

    public override bool CanLockBelt()
    {
        return true;
    }

    public override bool PoppableByNeighbour(PuzzlePoppingMethod popMethod)
    {
        return Popable(popMethod);
    }

    public override bool ContinuousTo(PuzzleNodeInstance node)
    {
        return false;
    }

    public override bool CanBePopped()
    {
        return base.CanBePopped() && HitPoint == 1;
    }

    public override void Pop(PuzzlePoppingMethod popMethod)
    {
        if (bHavePoppedThisTurn)
            return;
        bool bPop = false;

        // At 1 HP any pop counts; above that only Item pops are checked for coverage.
        if (HitPoint == 1)
            bPop = true;
        else if (popMethod.PoppingType == PuzzlePoppingMethod.ElimitateType.Item)
        {
            PuzzleNodeInstance checkpoint = this;
            if (HitPoint > 1)
            {
                // Exposed segment: HitPoint 2 maps to mSubNodes[0], 3 to [1], 4 to [2], so
                // HitPoint must stay at most PlantLenght for this index.
                checkpoint = mSubNodes[HitPoint - 2];
            }
            // The pop counts when any member of the item's pop group stands on the same coordinate
            // as the exposed segment.
            for (int i = 0; i < popMethod.PoppingGroup.PopList.Count; ++i)
            {
                var node = popMethod.PoppingGroup.PopList[i];
                if (node.StayingBlock != null && node.StayingBlock.Coord.x == checkpoint.StayingBlock.Coord.x && node.StayingBlock.Coord.y == checkpoint.StayingBlock.Coord.y)
                    bPop = true;
            }
        }

        if (bPop)
        {
            base.Pop(popMethod);
            // The flag is set only after a pop that counted, so rejected pops leave the plant open
            // for later ones this turn.
            bHavePoppedThisTurn = true;
        }
    }

    public void PopFromSubNode(PuzzlePoppingMethod popMethod)
    {
        if (bHavePoppedThisTurn)
            return;
        // Unlike Pop, no hit-point or coverage check is made, and the flag is set before base.Pop
        // runs.
        bHavePoppedThisTurn = true;
        base.Pop(popMethod);
    }

    public override PuzzleNodeInstance GetTouchPuzzleNode(int x, int y)
    {
        // x and y are offsets from the head along the plant: offset 0 on the growth axis is the
        // head and offset k is mSubNodes[k-1], e.g. x = 2 on an H1 plant returns the second
        // sub-node.
        if (x == 0 && type == PuzzleNodeInstance.ItemType.H1)
            return this;
        if (y == 0 && type == PuzzleNodeInstance.ItemType.V1)
            return this;
        if (type == PuzzleNodeInstance.ItemType.H1)
            return mSubNodes[x - 1];
        else
            return mSubNodes[y - 1];
    }

    public override PuzzleNodeInstance GetEffectiveNode()
    {
        // Same HitPoint-to-segment mapping as Pop: HitPoint 3 gives mSubNodes[1].
        if (HitPoint == 1)
            return this;
        else
            return mSubNodes[HitPoint - 2];
    }

    public override bool IsOccupiedNode()
    {
        // Counts as occupying its block only at 1 HP.
        return HitPoint == 1;
    }

    public override void OnPuzzleEnd()
    {
        base.OnPuzzleEnd();
        bHavePoppedThisTurn = false;
    }
}
