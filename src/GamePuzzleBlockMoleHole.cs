/*
 * Mole-hole cell that puts a mole node on its block and plays the hole's animations.
 * ReadyToGenerate sets the hole and light triggers, plays a sound and forces a Mole node onto the
 * block. MoleDie pulses the hole animator's IdlePower to -1 and back to 0 after 0.1 seconds.
 * IsEmptyHole reports whether no mole is pending and no node stays on the block.
 */
using UnityEngine;
using CitrusFramework;

public class GamePuzzleBlockMoleHole : GamePuzzleBlock
{
    [SerializeField]
    Animator HoleAnimator;
    [SerializeField]
    Animator LightAnimator;

    [SerializeField]
    AudioClip GeneratingSFX;
    [SerializeField]
    AudioClip QuitingSFX;
    /// <summary>
    /// Stays zero: nothing here ever increments it.
    /// </summary>
    int mToGenerate = 0;

    public bool IsEmptyHole()
    {
        return (mToGenerate == 0) && (BlockInstance.StayingNode == null);
    }

    public void MoleDie()
    {
        Singleton<GameSoundManager>.Instance.Play(QuitingSFX, 0.1f, true, GameSoundManager.SFXPriority.Kickable);
        HoleAnimator.SetInteger("IdlePower" , -1);
        // The 0.1 second timer puts IdlePower back to 0, so the -1 value lasts only briefly as a
        // signal to the animator.
        UnityTimer.Start(GameMain.Instance, 0.1f,new Callback(delegate() 
        {
            HoleAnimator.SetInteger("IdlePower" ,  0);         
        }));
    }

    public void UpdateMoleHole()
    {

         
    }

    public void ReadyToGenerate()
    {
        HoleAnimator.SetTrigger("Direct");
        LightAnimator.SetTrigger("Outing");
        Singleton<GameSoundManager>.Instance.Play(GeneratingSFX, 0.1f, true, GameSoundManager.SFXPriority.Kickable);

        // Force is set so that ExecuteKey places a Mole node on the block and returns it. The
        // result is used without a null check, so it must not be null.
        PuzzleNodeInstance.NodeKey key = new PuzzleNodeInstance.NodeKey();
        key.Prop.Type = PuzzleNodeInstance.NodeType.Mole;
        key.Force = true;
        var node = BlockInstance.ExecuteKey(key);

        node.SceneNode.SetRow();

        mToGenerate = 0;
    }
}
