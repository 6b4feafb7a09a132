/*
 * Turns an ordinary coloured node somewhere on the board into a combo node and drives the combo
 * node's own effects. RandomAComboNode chooses a target block, either by scanning from a random
 * index or by searching in growing rings around a source block. It then locks the target node,
 * jumps a temporary node onto it, and when the jump ends unlocks it and replaces it through a
 * forced combo NodeKey. The instance methods spawn a combo node with an optional effect, count it
 * toward its colour target when it drops out, and play the combo sound when it triggers a pop
 * group.
 */
using UnityEngine;
using System.Collections.Generic;
using CitrusFramework;
using DG.Tweening;

public class GamePuzzleComboNode : GamePuzzleNode 
{
    public enum RandomType
    {
        None,
        Closest,
        Farest,
        Count
    }

    /// <summary>
    /// A candidate is a valid block holding a normal, non-combo node that can be changed. When
    /// TargetValue is not None, the node must also have that colour.
    /// </summary>
    static bool IsACandidate(PuzzleBlockInstance block, PuzzleNodeInstance.NodeValue TargetValue)
    {
        return block.ValidBlock()
            && block.StayingNode != null
            && block.StayingNode.IsNormalNode()
            && !block.StayingNode.IsComboNode()
            && block.StayingNode.CanChange()
            && (TargetValue == PuzzleNodeInstance.NodeValue.None || block.StayingNode.Value == TargetValue);
    }

    /// <summary>
    /// Searches outward from index from, checking from-step*i before from+step*i for i =
    /// 0..distance, and returns the first match. Example: from=10, step=1, distance=2 checks 10, 9,
    /// 11, 8, 12. An index past the upper end is skipped, but a negative lower index is not.
    /// </summary>
    static PuzzleBlockInstance FindCandidate(PuzzleSceneInstance scene, int from, int step, int distance, PuzzleNodeInstance.NodeValue TargetValue)
    {
        PuzzleBlockInstance candidate = null;
        for (int i = 0; i <= distance; i++)
        {
            int idx = from - step * i;
            if (idx >= 0)
            {
                candidate = scene.PuzzleBlocks[idx] as PuzzleBlockInstance;
                if (IsACandidate(candidate, TargetValue))
                {
                    break;
                }
                candidate = null;
            }

            idx = from + step * i;
            if (idx < scene.PuzzleBlocks.Count)
            {
                candidate = scene.PuzzleBlocks[idx] as PuzzleBlockInstance;
                if (IsACandidate(candidate, TargetValue))
                {
                    break;
                }
                candidate = null;
            }
        }
        return candidate;
    }

    /// <summary>
    /// Returns true when a target was found and the jump has started; the replacement happens
    /// later, in the tween callback. Farest and Count match neither search branch, so with them
    /// target stays null and the method returns false.
    /// </summary>
    static public bool RandomAComboNode(GamePuzzleBlock from, 
        PuzzleNodeInstance.NodeValue TargetValue = PuzzleNodeInstance.NodeValue.None, 
        PuzzleNodeInstance.NodeValue comboValue = PuzzleNodeInstance.NodeValue.None, 
        RandomType randomType = RandomType.None )
    {
        var scene_instance = GameMain.Instance.GetScene();
        PuzzleBlockInstance target = null;
        if (randomType == RandomType.None)
        {
            // Starts at a random index and scans the other blocks in a circle, wrapping from the
            // last index to 0. Example: with Count=5 and target_index=4, compare_index wraps to 0
            // and the scan visits 0, 1, 2 and 3.
            int target_index = Random.Range(0, scene_instance.PuzzleBlocks.Count);
            int compare_index = target_index + 1; 
            if (compare_index == scene_instance.PuzzleBlocks.Count)
            {
                compare_index = 0;
            }

            while (compare_index != target_index)
            {
                var block_to_compare = scene_instance.PuzzleBlocks[compare_index] as PuzzleBlockInstance;

                if (IsACandidate(block_to_compare, TargetValue))
                {
                    // A candidate whose node has no continuous neighbour ends the search at once.
                    // Otherwise target keeps the latest candidate seen, as a fallback.
                    target = block_to_compare;
                    if (block_to_compare.StayingNode.HasContinuousNode(null) == false)
                    {
                        break;
                    }
                }

                compare_index++;
                if (compare_index == scene_instance.PuzzleBlocks.Count)
                {
                    compare_index = 0;
                }
            }
        }

        if (randomType == RandomType.Closest)
        {

            List<PuzzleBlock> blocks = scene_instance.PuzzleBlocks;
            int step = 1;
            // Each pass of the loop widens by one ring: the rows step*Width below and above are
            // searched sideways, and the columns step to the left and right are searched in steps
            // of Width. Example: Width=9, from_idx=40, step=1 checks 49, 48, 50, then 31, 30, 32,
            // then 39, 30, 48, then 41, 32, 50.
            int from_idx = blocks.FindIndex(b => b == from.BlockInstance);
            while (true)
            {
                bool no_candidate = true;
                int idx = from_idx + step * scene_instance.Width;
                if (idx < blocks.Count)
                {
                    no_candidate = false;
                    PuzzleBlockInstance candidate = FindCandidate(scene_instance, idx, 1, step, TargetValue);
                    if (candidate != null)
                    {
                        // The same rule applies on all four sides: a candidate with no continuous
                        // neighbour is taken and the search stops, and otherwise only the first
                        // candidate found is kept as a fallback.
                        if (candidate.StayingNode.HasContinuousNode(null) == false)
                        {
                            target = candidate;
                            break;
                        }
                        else if (target == null)
                        {
                            target = candidate;
                        }
                    }
                }

                idx = from_idx - step * scene_instance.Width;
                if (idx >= 0)
                {
                    no_candidate = false;
                    PuzzleBlockInstance candidate = FindCandidate(scene_instance, idx, 1, step, TargetValue);
                    if (candidate != null)
                    {
                        if (candidate.StayingNode.HasContinuousNode(null) == false)
                        {
                            target = candidate;
                            break;
                        }
                        else if (target == null)
                        {
                            target = candidate;
                        }
                    }
                }

                idx = from_idx - step * 1;
                if (idx >= 0)
                {
                    no_candidate = false;
                    PuzzleBlockInstance candidate = FindCandidate(scene_instance, idx, scene_instance.Width, step, TargetValue);
                    if (candidate != null)
                    {
                        if (candidate.StayingNode.HasContinuousNode(null) == false)
                        {
                            target = candidate;
                            break;
                        }
                        else if (target == null)
                        {
                            target = candidate;
                        }
                    }
                }

                idx = from_idx + step * 1;
                if (idx < blocks.Count)
                {
                    no_candidate = false;
                    PuzzleBlockInstance candidate = FindCandidate(scene_instance, idx, scene_instance.Width, step, TargetValue);
                    if (candidate != null)
                    {
                        if (candidate.StayingNode.HasContinuousNode(null) == false)
                        {
                            target = candidate;
                            break;
                        }
                        else if (target == null)
                        {
                            target = candidate;
                        }
                    }
                }

                ++step;

                // The loop stops once all four start indices are out of range, so the ring has
                // grown past the whole board.
                if (no_candidate)
                {
                    break;
                }
            }
        }

        if (target != null)
        {
            // The node is locked while the temporary node jumps toward it, so other logic does not
            // change it before the key runs.
            target.StayingNode.Lock();

            PuzzleNodeInstance.NodeKey key = new PuzzleNodeInstance.NodeKey();
            key.Force = true;
            // Keeps the target's own colour unless a combo colour was passed in.
            key.Prop.Value = comboValue != PuzzleNodeInstance.NodeValue.None ? comboValue : target.StayingNode.Value;
            key.Prop.Combo = true;
            key.GeneratingEff = "FX_ExchangeCombo";

            // The temporary node starts in the source block's cell and then moves to the effect
            // layer, keeping its world position, so its jump is drawn above the board.
            GameObject doop_node = GameMain.Instance.LoadObject("PuzzleNodeUniversal");
            doop_node.transform.SetParent(from.transform, false);
            TransformUtility.FullInGridCell(doop_node.transform as RectTransform);
            doop_node.transform.SetParent(GameMain.Instance.GetPopEffLayer("default"), true);

            Singleton<GameSoundManager>.Instance.Play(GameMain.Instance.SFXComboJumping, 0.1f, true, GameSoundManager.SFXPriority.Kickable);
            // The 0.6 second jump ends by unlocking the target, placing the combo node and
            // unloading the temporary node, in that order.
            doop_node.transform.DOJump(target.SceneBlock.transform.position, 1, 1, 0.6f)
                .SetEase(Ease.InSine).OnComplete(delegate()
                {
                    target.StayingNode.UnLock();
                    target.ExecuteKey(key);

                    GameMain.UnloadObject(doop_node);
                });

            return true;
        }

        return false;

    }

    public override void OnDropOutDone()
    {
        // A combo node that drops out adds 1 to the counter of its own colour target.
        GameMain.TargetType type = GetNormalType(NodeInstance);
        GameMain.Instance.AddCounter(type, 1);
        base.OnDropOutDone();
    }

    public override void DoInit(Callback cb)
    {
        OnLoadToScene();

        // The value LocalEff means the prefab's own GeneratingEffName; any other non-empty value
        // is used as the effect name.
        if (!string.IsNullOrEmpty(NodeInstance.GeneratedKey.GeneratingEff))
        {
            string eff = (NodeInstance.GeneratedKey.GeneratingEff.Equals("LocalEff") ? GeneratingEffName : NodeInstance.GeneratedKey.GeneratingEff);
            // The effect is placed half a block height above the node's position.
            Vector3 pos = transform.parent.TransformPoint(transform.localPosition + new Vector3(0f, 0.5f * GameMain.Instance.GetBlockSize(0).y, 0f));
            GameUtility.PlayPooledAuto(eff,
                GameMain.Instance.GetPopEffLayer(eff),
                pos,
                Vector3.one,
                Quaternion.identity,
                null,
                1);

            // The sequence is effect, then 0.2 seconds, then a dither, then another 0.2 seconds,
            // then cb. cb is invoked on both paths, so it must not be null.
            UnityTimer.Start(GameMain.Instance, 0.20f, delegate()
            {
                DoDither(null);
                UnityTimer.Start(GameMain.Instance, 0.20f, delegate()
                {
                    cb.Invoke();
                });
            });
        }
        else
        {
            cb.Invoke();
        }


    }

    /// <summary>
    /// Maps the six colours to their target types; any other value, such as None, falls back to
    /// Red.
    /// </summary>
    GameMain.TargetType GetNormalType(PuzzleNodeInstance node)
    {
        switch (node.Value)
        {
            case PuzzleNodeInstance.NodeValue.Blue:
                return GameMain.TargetType.Blue;
            case PuzzleNodeInstance.NodeValue.Green:
                return GameMain.TargetType.Green;
            case PuzzleNodeInstance.NodeValue.Yellow:
                return GameMain.TargetType.Yellow;
            case PuzzleNodeInstance.NodeValue.Red:
                return GameMain.TargetType.Red;
            case PuzzleNodeInstance.NodeValue.Purple:
                return GameMain.TargetType.Purple;
            case PuzzleNodeInstance.NodeValue.Orange:
                return GameMain.TargetType.Orange;
        }

        return GameMain.TargetType.Red;
    }  

    public override void DoPop()
    {
        // Only the node that triggered its popping group plays the combo sound, so a group that
        // pops together plays it once.
        if (NodeInstance.PopMethod != null
                && NodeInstance.PopMethod.PoppingGroup != null
                && NodeInstance.PopMethod.PoppingGroup.Trigger == NodeInstance)
        {
            GameMain gm = GameMain.Instance;

            PuzzleSceneInstance.PuzzleInfo info = NodeInstance.StayingBlock.SceneInstance.GamePuzzleInfo;
            // Post-increment: PlayComboSFX receives the count from before this combo, so the first
            // combo passes 0.
            var combo_count = info.ComboCount++;
            gm.PlayComboSFX(combo_count);
        }

        base.DoPop();
    }
}
