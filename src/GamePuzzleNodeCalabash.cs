/*
 * HP node that shows its current hit points as text, refreshed every frame.
 */
using UnityEngine;

public class GamePuzzleNodeCalabash : GamePuzzleHPNode
{
    protected override void Update()
    {
        base.Update();
        if(NodeInstance != null)
        {
            UIUtility.SetText(transform, NodeInstance.HitPoint.ToString());
        }
    }
}
