/*
 * Mole variant whose end and out steps do nothing; when its act ends it unlocks the instance and
 * returns it to idle, with a steal count and act counter of 1 and kind 2.
 */
using UnityEngine;

public class GamePuzzleNodeElephant : GamePuzzleNodeMole
{
    public override void MoleEnd()
    {
    }

    public override void MoleOut()
    {
    }

    public override void MoleActEnd()
    {
        NodeInstance.UnLock();
        NodeInstance.DoIdle();
    }

    public override int GetStealCount()
    {
        return 1;
    }

    public override void ResetActCounter()
    {
        MoleActCounter = 1;
    }

    public override int GetKind()
    {
        return 2;
    }
}
