/*
 * Jam box node whose look is chosen by its BombLife property. Reset uses BombLife as an index into
 * boxSprites and mirrors the image for certain values. DoPop moves the jam state child out of the
 * node before the base pop.
 */
using UnityEngine;
using System.Collections.Generic;

public class GamePuzzleJamBox : GamePuzzleNode
{
    public UnityEngine.UI.Image boxImage;
    public List<Sprite> boxSprites;
    public override void Reset()
    {
        base.Reset();
        // BombLife values 3, 8, 10, 12, 14 and 16 flip the image horizontally, and all other
        // values show it unflipped.
        switch (NodeInstance.GeneratedKey.Prop.BombLife)
        {
            case 3:
            case 8:
            case 10:
            case 12:
            case 14:
            case 16:
                boxImage.rectTransform.localScale = new Vector3(-1f, 1f, 1f);
                break;
            default:
                boxImage.rectTransform.localScale = Vector3.one;
                break;
        }
        // boxSprites needs at least BombLife+1 entries, because BombLife is used directly as the
        // index.
        boxImage.sprite = boxSprites[NodeInstance.GeneratedKey.Prop.BombLife];
    }

    public override void DoPop()
    {
        // The jam state child is moved to the default effect layer, keeping its world position, so
        // it is no longer a child of this node when the base pop runs.
        GamePuzzleStateJam stateJam = GetComponentInChildren<GamePuzzleStateJam>();
        if (stateJam != null)
            stateJam.transform.SetParent(GameMain.Instance.GetPopEffLayer("default"), true);      
        base.DoPop();
    }

}
