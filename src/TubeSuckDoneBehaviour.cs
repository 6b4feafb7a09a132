using UnityEngine;

/// <summary>
/// Animation hook: entering this state calls SuckDone on the animator's UIPuzzleTube, which must be
/// on the same object.
/// </summary>
public class TubeSuckDoneBehaviour : StateMachineBehaviour {

	// OnStateEnter is called when a transition starts and the state machine starts to evaluate this state
	override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
		animator.GetComponent<UIPuzzleTube>().SuckDone();
	}
}
