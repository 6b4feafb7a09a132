/*
 * A click group like its base, except that its pops carry the GameStart type instead of
 * PlayerClick; it always uses the default threshold of 1.
 */
using CitrusFramework;
using DG.Tweening;
using UnityEngine;


public class PuzzlePopGroupClickGameStart: PuzzlePopGroupClick
{
    public PuzzlePopGroupClickGameStart(PuzzleNodeInstance trigger) : base(trigger)
    {
    }

    protected override PuzzlePoppingMethod CreatePoppingMethod()
    {
        // CanPop uses this method too, so a member that refuses GameStart pops stops the whole
        // group.
        var pop = mTrigger.CreatePoppingMethod(PuzzlePoppingMethod.ElimitateType.GameStart);
        pop.PoppingGroup = this;
        return pop;
    }
}
