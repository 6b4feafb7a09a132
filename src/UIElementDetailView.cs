using UnityEngine;

/// <summary>
/// Page explaining the board's elements; its content is all in the page itself, so it only opens
/// from the top of its list and closes.
/// </summary>
public class UIElementDetailView : UIMoveAnimationView
{
    public override void Show()
    {
        ResetGrid();
        base.Show();
    }
}
