/*
 * Dirt overlay that sets its pivot to the bottom centre when created and plays its pop sound when
 * OnPop is called.
 */
using UnityEngine;
using CitrusFramework;

public class GamePuzzleDirty : MonoBehaviourEx 
{
    [SerializeField]
    AudioClip SFXPop;

    public PuzzleBlockInstance BlockInstance;

	void Awake ()
    {
        (transform as RectTransform).pivot = new Vector2(0.5f, 0.0f);
	}

    public void OnPop()
    { 
        Singleton<GameSoundManager>.Instance.Play(SFXPop, 0.1f, true, GameSoundManager.SFXPriority.Kickable);
    }

}
