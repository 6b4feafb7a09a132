/*
 * Animator state machine behaviours that react to state transitions by looking up a component on
 * the animator's own GameObject. When a state is entered, the tutorial mask shows its shield, and
 * when a state is exited, it hides it. The comic reports completion when its state is exited.
 */
using UnityEngine;

public class GameAnimationMaskEndBehaviour : StateMachineBehaviour
{
    //override the OnStateExit callback    
    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        GameObject owner = animator.gameObject;
        UITutorialMask mask = owner.GetComponent<UITutorialMask>();
        // Without the component the callback does nothing, so the behaviour can sit on states of
        // animators that lack it.
        if (mask != null)
        {
            mask.HideShield();
        }
    }   
}

public class GameAnimationMaskStartBehaviour : StateMachineBehaviour
{
    //override the OnStateEnter callback    
    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        GameObject owner = animator.gameObject;
        UITutorialMask mask = owner.GetComponent<UITutorialMask>();
        if(mask!=null)
        {
            mask.ShowShield();
        }
    }    
}

//////////////Comic////////////////
public class GameAnimationSceneEndBehaviour : StateMachineBehaviour
{
    //override the OnStateExit callback    
    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        GameObject owner = animator.gameObject;
        UIComic comic = owner.GetComponent<UIComic>();
        if (comic != null)
        {
            comic.ComicCompleteEvent();
        }
    }
}
