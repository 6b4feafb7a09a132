/*
 * Runs the in-game overlay. It listens for overlay events while enabled and turns them into
 * animator flags that hide or show the top bar, the bottom bar or both. Its button handlers pass
 * quit, reset and pause requests on to GameMain. Pausing is blocked when GameMain refuses it, and
 * a second press closes the pause view when its mask is still active.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using CitrusFramework;

public class UIPuzzleHub : MonoBehaviour
{
    public GameObject puzzleBottom;
    public List<RectTransform> locators;
    public List<RectTransform> coLocators;
    public RectTransform CharLocator;
    public GameObject Character;
    public GameObject pauseButton;
    public GameObject puzzleCounter;

    [SerializeField]
    private GameObject Tube;
    private Animator mAnimator;


    void Awake()
    {
        mAnimator = GetComponent<Animator>();
    }
    void OnEnable()
    {
        CitrusEventManager.instance.AddListener<PuzzleOverlayShowEvent>(OnPuzzleEndEvent);
    }

    void OnDisable()
    {
        CitrusEventManager.instance.RemoveListener<PuzzleOverlayShowEvent>(OnPuzzleEndEvent);
    }


    void Update()
    {
    }

    /// <summary>
    /// A show event clears all three flags. A hide event sets only one: HideAll when both parts are
    /// hidden, otherwise HideTop or HideBottom. A hide event with neither part requested changes
    /// nothing.
    /// </summary>
    void OnPuzzleEndEvent(PuzzleOverlayShowEvent e)
    {

        if (e.Show)
        {
            mAnimator.SetBool("HideAll", false);
            mAnimator.SetBool("HideBottom", false);
            mAnimator.SetBool("HideTop", false);
        }
        else
        {
            if (e.HideBottom && e.HideTop)
                mAnimator.SetBool("HideAll", true);
            else if(e.HideTop)
                mAnimator.SetBool("HideTop", true);
            else if(e.HideBottom)
                mAnimator.SetBool("HideBottom", true);
        }
    }
	public void ResetGame()
	{
		GameMain.Instance.ResetGame ();
	}
    public void NextLevle()
    {
    }
    public void QuitLevel()
    {
        GameMain.Instance.Quit(true);
    }

    public void ShowPauseView()
    {
		if (!GameMain.Instance.CanPlayerPause ())
			return;
        
        // The pause view's mask being active in the hierarchy counts as the view being open.
        if (!GameMain.Instance.pauselView.Mask.activeInHierarchy)		
            GameMain.Instance.ShowPauseView(true);		
        else
            GameMain.Instance.pauselView.Close();
    }

    public void ShowBottomView(bool bShow)
    {
        puzzleBottom.SetActive(bShow);
    }

    /// <summary>
    /// Opens the game-fail view once the bottom bar has finished hiding.
    /// </summary>
    public void BottomHideFinish()
    {
        GameMain.Instance.ShowGameFail();
    }
}
