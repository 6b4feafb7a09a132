/*
 * Brackets its Animator state with messages to the animator's grandparent hierarchy: MoleOut on
 * entering, MoleEnd on leaving.
 */
using UnityEngine;

public class GameMoleOutStart : StateMachineBehaviour {

	override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex){
		animator.transform.parent.parent.BroadcastMessage("MoleOut");
	}
	override public void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex){
		animator.transform.parent.parent.BroadcastMessage("MoleEnd");
	}
}
