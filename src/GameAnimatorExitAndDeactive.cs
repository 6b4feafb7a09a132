using UnityEngine;


//在 Animator 的 finish 階段
//隱藏此物件
public class GameAnimatorExitAndDeactive : StateMachineBehaviour {

	override public void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex){
		// Hides the object as soon as the state is left, including by an interrupting transition.
		animator.gameObject.SetActive(false);
	}
}
