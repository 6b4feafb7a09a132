/*
 * Node whose sprite follows its hit points. Reset stores the current HitPoint and sets the sprite.
 * PostUpdate swaps the sprite and calls OnHPDown whenever HitPoint differs from the stored value.
 * Subclasses override GetCurrentHPTexture to pick a sprite by hit points.
 */
using UnityEngine;

public class GamePuzzleHPNode : GamePuzzleNode 
{
    public Sprite[] HPTextures;

    int mLastHP = 0;
    public override void Reset()
    {
        base.Reset();

        mLastHP = NodeInstance.HitPoint;
        if (GetComponent<UnityEngine.UI.Image>().sprite != GetCurrentHPTexture())
        {
            GetComponent<UnityEngine.UI.Image>().sprite = GetCurrentHPTexture();
        }
    }

    /// <summary>
    /// Returns the first sprite in HPTextures, or the Image's current sprite when the array is
    /// empty, which leaves the sprite unchanged.
    /// </summary>
    protected virtual Sprite GetCurrentHPTexture()
    {
        if (HPTextures.Length > 0)
        {
            return HPTextures[0];
        }

        return GetComponent<UnityEngine.UI.Image>().sprite;
    }

    protected override void PostUpdate()
    {
        base.PostUpdate();

        // OnHPDown is called on any change in HitPoint, not only on a drop.
        if (mLastHP != NodeInstance.HitPoint)
        {
            mLastHP = NodeInstance.HitPoint;
            GetComponent<UnityEngine.UI.Image>().sprite = GetCurrentHPTexture();
            OnHPDown();
        }
    }

    protected virtual void OnHPDown() { }
}
