/*
 * HP node with five damage looks. Only at zero HP does a pop run the base drop-out; otherwise it
 * plays a hit sound and effect and returns to idle.
 */
using UnityEngine;
using CitrusFramework;

public class GamePuzzleNodeCake : GamePuzzleHPNode
{
    [SerializeField] AudioClip BlackPopSfx;
    
    public override void OnDropOutStart()
    {
        base.OnDropOutStart();
    }

    /// <summary>
    /// HP 1 to 5 maps to textures 0 to 4; zero or any other value shows the first.
    /// </summary>
    protected override Sprite GetCurrentHPTexture()
    {
        switch (NodeInstance.HitPoint)
        {
            case 1:
                return HPTextures[0];
            case 2:
                return HPTextures[1];
            case 3:
                return HPTextures[2];
            case 4:
                return HPTextures[3];
            case 5:
                return HPTextures[4];
            default:
                return HPTextures[0];
        }
    }

    public override void DoPop()
    {
        if (NodeInstance.HitPoint == 0)
        {
            base.DoPop();
        }
        else
        {
            Singleton<GameSoundManager>.Instance.Play(BlackPopSfx, 0.1f, true, GameSoundManager.SFXPriority.Kickable, GameSoundManager.SFXSourceType.Basic);
            string pop_eff = "FX_Cake2";
            Vector3 pos = transform.parent.TransformPoint(transform.localPosition + new Vector3(0, 0.5f * GameMain.Instance.GetBlockSize().y, 0));
            GameUtility.PlayPooledAuto(pop_eff, GameMain.Instance.GetPopEffLayer(pop_eff), pos, Vector3.one, Quaternion.identity, null, 1.0f);
            FSM.DoIdle();
        }
    }
}
