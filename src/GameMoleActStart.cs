/*
 * On leaving its state, broadcasts MoleActEnd through the animator's grandparent hierarchy.
 */
using UnityEngine;

public class GameMoleActStart : StateMachineBehaviour {

	override public void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex){
		animator.transform.parent.parent.BroadcastMessage("MoleActEnd");
	}
}
