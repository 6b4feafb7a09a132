/*
 * HP node that fills a top bar as it is hit and, when emptied, spawns three combo nodes and
 * refills to 3 HP. DoPop applies damage and, at zero, queues the spawns after a delay; Update then
 * keeps trying to place them until all three succeed.
 */
using UnityEngine;
using CitrusFramework;
using System.Collections.Generic;
using UnityEngine.UI;

public class GamePuzzleNodeBucket : GamePuzzleHPNode
{
    [SerializeField] Image BarBottom, BarTop;

    [SerializeField] List<Sprite> Bottoms, Tops;

    /// <summary>
    /// Combo nodes still to be spawned; raised by 3 when the bucket empties.
    /// </summary>
    int mToPie = 0;

    /// <summary>
    /// Besides picking the sprite it sets the bar fill as 1 - HP/3: 3 HP gives 0, 1 HP about 0.67.
    /// HP 0 to 3 picks the matching texture; other values use the first.
    /// </summary>
    protected override Sprite GetCurrentHPTexture()
    {
        float ratio = 1f - NodeInstance.HitPoint / 3f;
        BarTop.fillAmount = ratio;
        switch (NodeInstance.HitPoint)
        {
            case 0:
                return HPTextures[0];
            case 1:
                return HPTextures[1];
            case 2:
                return HPTextures[2];
            case 3:
                return HPTextures[3];
            default:
                return HPTextures[0];
        }
    }

    /// <summary>
    /// Colour bars are indexed by the node's colour value, so both lists need an entry for every
    /// colour used.
    /// </summary>
    public override void Reset()
    {
        base.Reset();
        int clr = (int)NodeInstance.Value;
        BarBottom.sprite = Bottoms[clr];
        BarTop.sprite = Tops[clr];
    }

    protected override void ResetSize()
    {
        base.ResetSize();
        (transform as RectTransform).sizeDelta = Vector2.zero;
    }

    /// <summary>
    /// At zero HP the node stays in place rather than dropping out; the sound and spawn request
    /// come 0.5 s later, and Update returns it to idle.
    /// </summary>
    public override void DoPop()
    {
        NodeInstance.DoDamage(1);
        if (NodeInstance.HitPoint == 0)
        {
            UnityTimer.Start(GameMain.Instance, 0.5f, delegate ()
            {
                Singleton<GameSoundManager>.Instance.Play(SFXEliminating, 0.1f, true, GameSoundManager.SFXPriority.Kickable, GameSoundManager.SFXSourceType.Basic);
                mToPie += 3;
            });
        }
        else
        {
            FSM.DoIdle();
        }
    }

    protected override void Update()
    {
        base.Update();

        if (mToPie > 0)
        {
            bool ret = false;
            // Stops for this frame at the first failed spawn and retries on the next Update; HP
            // resets only once all pending spawns are placed.
            do
            {
                ret = GamePuzzleComboNode.RandomAComboNode(NodeInstance.StayingBlock.SceneBlock, PuzzleNodeInstance.NodeValue.None, NodeInstance.Value, GamePuzzleComboNode.RandomType.None);
                if (ret)
                {
                    mToPie--;
                }
            } while (mToPie > 0 && ret != false);
            if (mToPie == 0)
            {
                NodeInstance.HitPoint = 3;
                FSM.DoIdle();
            }
        }
    }
}
