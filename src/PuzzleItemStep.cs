/*
 * Item button whose pick calls AddMoveStep with the negated StepToAdd.
 */
using UnityEngine;

using UnityEngine.UI;

public class PuzzleItemStep : PuzzleItemPicker {

   public int StepToAdd = 5;

    public override void DoPick()
    {
        GameMain.Instance.AddMoveStep(-StepToAdd);
    }
}
