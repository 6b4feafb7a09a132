/*
 * Ties a node's dead animation state to GameNodeAnimatorPopper on the same object: entering calls
 * OnDeadStateEnter, and leaving the state pops the node.
 */
using UnityEngine;

//在 Animator 的 finish 階段
//移除此道具節點
public class GameNodeDeadBehaviour : StateMachineBehaviour {

	override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex){
        animator.GetComponent<GameNodeAnimatorPopper>().OnDeadStateEnter();
	}
	override public void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex){
        animator.GetComponent<GameNodeAnimatorPopper>().PopNode();
	}
}
