/*
 * Base for nodes that break when a neighbour pops: each pop applies the method's damage, and the
 * node goes through the base pop only once its hit points reach zero. It never links into a click
 * group.
 */
using System.Collections.Generic;


public class PuzzleNodePopByNeighbour : PuzzleNodeInstance
{
    public PuzzleNodePopByNeighbour(NodeKey key, PuzzleBlock block, List<PuzzleBlock> subBlocks) : base(key, block, subBlocks)
    {
        // One hit by default; subclasses may set it again.
        HitPoint = 1;
    }

    protected override void DoPop(PuzzlePoppingMethod method)
    {
        DoDamage(method.Damage);
        // base.DoPop runs only after DoDamage leaves HitPoint at zero or below; otherwise the node
        // stays.
        if (HitPoint <= 0)
            base.DoPop(method);
    }

    public override bool PoppableByNeighbour(PuzzlePoppingMethod popMethod)
    {
        return Popable(popMethod);
    }

    public override bool ContinuousTo(PuzzleNodeInstance node)
    {
        return false;
    }

    public override bool IsSpeciallyNode()
    {
        return true;
    }
}
