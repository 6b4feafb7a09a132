/*
 * Snaps the animated object to its parent's origin whenever this state is entered.
 */
using UnityEngine;

public class CharacterItemJumpInBehavior : StateMachineBehaviour
{

    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        animator.transform.localPosition = Vector3.zero;
    }
}
