using UnityEngine;

/// <summary>
/// Hides the tutorial shield when the animator leaves this state; does nothing if there is no
/// UITutorialMask on the object.
/// </summary>
public class GameAnimationMaskEndBehaviour : StateMachineBehaviour
{
    //override the OnStateExit callback    
    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        GameObject anime = animator.gameObject;
        UITutorialMask myself = anime.GetComponent<UITutorialMask>();
        if (myself != null)
        {
            myself.HideShield();
        }
    }   
}

/// <summary>
/// Shows the shield when the state is entered.
/// </summary>
public class GameAnimationMaskStartBehaviour : StateMachineBehaviour
{
    //override the OnStateEnter callback    
    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        GameObject anime = animator.gameObject;
        UITutorialMask myself = anime.GetComponent<UITutorialMask>();
        if(myself!=null)
        {
            myself.ShowShield();
        }
    }    
}

//////////////Comic////////////////
public class GameAnimationSceneEndBehaviour : StateMachineBehaviour
{
    //override the OnStateExit callback    
    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        GameObject anime = animator.gameObject;
        UIComic myself = anime.GetComponent<UIComic>();
        if (myself != null)
        {
            myself.ComicCompleteEvent();
        }
    }
}
