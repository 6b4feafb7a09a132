/*
 * When the animator enters this state, it makes the object's GameNodeAnimatorPopper pop its node.
 */
using UnityEngine;

public class GameNodePlantEndBehaviour : StateMachineBehaviour
{
	override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
        animator.GetComponent<GameNodeAnimatorPopper>().PopNode();
    }
}
