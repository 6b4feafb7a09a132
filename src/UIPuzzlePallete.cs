/*
 * Runs a slide-in colour palette for puzzle nodes. It reports the player's choice, or a cancel, as
 * events on the shared event manager and then plays the move-out tween. The first tween component
 * on the bottom object is the move-in and the second is the move-out. These are cached on first
 * enable, so Show and any pick or cancel need the object to have been enabled first.
 */
using UnityEngine;
using CitrusFramework;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;

public class UIPuzzlePallete : MonoBehaviour {
	[SerializeField]
	private Button Close;
	public GameObject bottom;
    [SerializeField]
    private AudioClip OnShowSFX;

    private DG.Tweening.DOTweenAnimation MoveInAnimation;
    private DG.Tweening.DOTweenAnimation MoveOutAnimation;

    void Awake()
	{
		// Cancel raises its event before the move-out starts, so listeners react without waiting
		// for the animation.
		Close.onClick.AddListener (delegate 
		                           {
                                        CitrusEventManager.instance.Raise(new PalleteCancelEvent());
										MoveOutAnimation.DORestartById("2");
					                  });
	}
	public class PalleteColorPickedEvent : CitrusGameEvent
	{
		public PuzzleNodeInstance.NodeValue Value;
	}
    public class PalleteCancelEvent : CitrusGameEvent
    {
    }

    /// <summary>
    /// Destroys the whole palette object.
    /// </summary>
    public void End()
    {
        Destroy(gameObject);
    }
    void OnEnable()
    {
        if(MoveInAnimation == null)
        {
            MoveInAnimation = bottom.GetComponents<DG.Tweening.DOTweenAnimation>()[0];
        }

        if (MoveOutAnimation == null)
        {
            MoveOutAnimation = bottom.GetComponents<DG.Tweening.DOTweenAnimation>()[1];
        }
    }
	public void Show()
	{
		MoveInAnimation.DORestartById ("1");
        Singleton<GameSoundManager>.Instance.Play(OnShowSFX);
	}
    public void Hide()
    {
        gameObject.SetActive(false);    
    }
	/// <summary>
	/// Picks are ignored while the palette is inactive, so a stray call raises no event.
	/// </summary>
	public void OnColorPicked(PuzzleNodeInstance.NodeValue val)
	{
        if (gameObject.activeSelf)
        {
            var e = new PalleteColorPickedEvent();
            e.Value = val;
            CitrusEventManager.instance.Raise(e);
            MoveOutAnimation.DORestartById("2");
        }
	}
}
