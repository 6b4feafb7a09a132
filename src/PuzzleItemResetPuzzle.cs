/*
 * Item button that resets the puzzle instead of entering picking mode.
 */
using UnityEngine;

using UnityEngine.UI;

public class PuzzleItemResetPuzzle : PuzzleItemPicker
{

    public override void DoPick()
    {        
        GameMain.Instance.ResetPuzzle();
    }

}
