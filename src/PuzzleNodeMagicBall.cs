/*
 * Pops once when a neighbour pops, like its base, but while it has no colour a pop turns it into a
 * coloured MagicBall node instead of removing it. Once it has a colour it pops through the base
 * and answers only neighbour pops of its own colour or of no colour.
 */
using System.Collections.Generic;
using System.Linq;
using CitrusFramework;

public class PuzzleNodeMagicBall : PuzzleNodePopByNeighbour
{
    public PuzzleNodeMagicBall(NodeKey key, PuzzleBlock block, List<PuzzleBlock> subBlocks) : base(key, block, subBlocks)
    {
        HitPoint = 1;
    }

    protected override void DoPop(PuzzlePoppingMethod method)
    {
        // An uncoloured ball takes the popping method's colour; when that is None, it picks one at
        // random from the drop set with Id 99.
        if (Value == NodeValue.None)
        {
            var nodeValue = method.Value;
            if (nodeValue == NodeValue.None)
            {
                var setsForMagicBall = GameMain.Instance.Level.LData.DropSets.Find(s => s.Id == 99);
                if (setsForMagicBall == null)
                {
                    GameDebug.Assert(false, "No dropset found at 99");
                    return;
                }
               
                // The integer overload of Range excludes the max, so choice runs over every index
                // of Drops.
                var choice = UnityEngine.Random.Range(0, setsForMagicBall.Drops.Count);
                nodeValue = setsForMagicBall.Drops[choice].Prop.Value;
            }
            
            var ball = new NodeKey()
            {
                Prop =
                {
                    Type = NodeType.MagicBall,
                    Value = nodeValue
                },
                Force = true
            };
            // An uncoloured ball never reaches base.DoPop here; it only hands the new coloured key
            // to its block.
            StayingBlock.ExecuteKey(ball);
        }
        else
            base.DoPop(method);
    }

    public override bool PoppableByNeighbour(PuzzlePoppingMethod popMethod)
    {
        // A colourless pop (None) still matches a coloured ball.
        if (Value != NodeValue.None)
            return Popable(popMethod) && (popMethod.Value == Value || popMethod.Value == NodeValue.None);
        return Popable(popMethod);
    }
}
