/*
 * When the animator enters this state, it reports to the object's GameNodeAnimatorPopper that the
 * dead state has begun.
 */
using UnityEngine;

public class GameNodePlantLastBehaviour : StateMachineBehaviour
{
    override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        animator.GetComponent<GameNodeAnimatorPopper>().OnDeadStateEnter();
    }
}
