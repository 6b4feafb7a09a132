/*
 * Starts the character's ready-idle sound on entering its state; the animator's object needs a
 * CharacterAnimControll.
 */
using UnityEngine;
using CitrusFramework;

public class OnSkillReadyIdle : StateMachineBehaviour
{
    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        CharacterAnimControll charaAnimControl = animator.GetComponent<CharacterAnimControll>();
        charaAnimControl.OnCastReadyIdle();
    }
}
