using UnityEngine;

/// <summary>
/// Comic page played by its Animator; when the last state ends the page hides itself.
/// </summary>
public class UIComic : MonoBehaviour
{
    /// <summary>
    /// Called by GameAnimationSceneEndBehaviour on the comic's state exit.
    /// </summary>
    public void ComicCompleteEvent()
    {
        gameObject.SetActive(false);
    }
}
