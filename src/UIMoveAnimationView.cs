/*
 * Base popup view with two open and close pairs. Show and Close leave the object to PostClose for
 * deactivation. CommonPopupShow and CommonPopupClose end by despawning to the pool. Each open
 * raises OverlayUpdateEvent(1), and each close raises OverlayUpdateEvent(-1). The view's buttons
 * are enabled while open and disabled at once on close. The default animation scales
 * enterAnimation's object from zero while fading its parent CanvasGroup. The custom animation
 * replays DOTweenAnimation components or moves the object. In both cases the completion events of
 * the first two DOTweenAnimation components on that object are forwarded.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using DG.Tweening;

public class UIMoveAnimationView : MonoBehaviourEx
{
    /// <summary>
    /// The object under enterAnimation must carry at least two DOTweenAnimation components: index 0
    /// is used as the enter tween and index 1 as the close tween.
    /// </summary>
    public DOTweenAnimation enterAnimation;
    public GameObject Mask;
	public List<Button> buttons;
    public RectTransform gridRect;
    public bool UseDefaultEnterTween = true;
    public bool UseDefaultCloseTween = true;
    /// <summary>
    /// These are cached only by Show or CommonPopupShow, and both close methods read CloseTween, so
    /// an open call must come first.
    /// </summary>
    private DOTweenAnimation EnterTween;
    private DOTweenAnimation CloseTween;

    /// <summary>
    /// Alpha the mask image fades up to on open, over 0.5 s.
    /// </summary>
    public float MaskMax = 0.8f;

    public virtual void Show()
    {
        CitrusFramework.CitrusEventManager.instance.Raise(new OverlayUpdateEvent(1));
        gameObject.SetActive(true);
        if (EnterTween == null)
            EnterTween = enterAnimation.gameObject.GetComponents<DOTweenAnimation>()[0];
        if (CloseTween == null)
            CloseTween = enterAnimation.gameObject.GetComponents<DOTweenAnimation>()[1];
        if (UseDefaultEnterTween)
        {
            // GetComponentInParent also checks the object itself. Without a CanvasGroup, the
            // default path animates nothing and no enter events fire.
            CanvasGroup gp = enterAnimation.gameObject.transform.GetComponentInParent<CanvasGroup>();
            if (gp != null)
            {
                // Alpha and scale are reset to zero first, so reopening during a close tween still
                // starts from hidden.
                gp.alpha = 0;
                enterAnimation.gameObject.transform.localScale = Vector3.zero;
                var tweener = enterAnimation.gameObject.transform.DOScale(new Vector3(1, 1, 1), 0.3f);
                if (CitrusFramework.Singleton<KeplerGlobals>.Instance.defaultUIEnter != null)
                    tweener.SetEase(CitrusFramework.Singleton<KeplerGlobals>.Instance.defaultUIEnter);
                else
                    tweener.SetEase(Ease.Linear);
                // The code-built tween forwards play and completion to the enter component's
                // events, so handlers wired on that component still run.
                tweener.OnPlay(() =>
                    {
                        if (EnterTween.onPlay != null)
                            EnterTween.onPlay.Invoke();
                    });
                tweener.OnComplete(() =>
                    {
                        if (EnterTween.onComplete != null)
                            EnterTween.onComplete.Invoke();
                    });

                AddShowTween(tweener, gp);
            }
        }
        else
        {
            // The custom path replays the component with id "1"; Close uses id "2".
            enterAnimation.DORestartById("1");
        }

        if (IfShowOpenSound())
        {
            CitrusFramework.Singleton<GameSoundManager>.Instance.Play(CitrusFramework.Singleton<GameSoundManager>.Instance.openSound, 0.1f, true, GameSoundManager.SFXPriority.Kickable, GameSoundManager.SFXSourceType.Basic);
        }

        if(Mask)
        {
            // DOKill stops a running close fade, whose completion would otherwise deactivate the
            // mask after it was shown again.
            Mask.GetComponent<Image>().DOKill();
            Mask.SetActive(true);
            Mask.GetComponent<Image>().DOFade(MaskMax, 0.5f);
        }

        ToggleButtonActive(true);
    }

    public virtual void PostShow()
    {

    }

    /// <summary>
    /// Close does not deactivate the object; PostClose does, and it is expected to run from the
    /// close tween's completion (at once when the default close has no CanvasGroup to fade).
    /// </summary>
    public virtual void Close()
    {
        CitrusFramework.CitrusEventManager.instance.Raise(new OverlayUpdateEvent(-1));
        if (UseDefaultCloseTween)
        {
            CanvasGroup gp = enterAnimation.gameObject.transform.GetComponentInParent<CanvasGroup>();
            if (gp != null)
            {
                // Shrinks to zero over 0.3 s while the CanvasGroup fades out in AddHideTween.
                var tweener = enterAnimation.gameObject.transform.DOScale(new Vector3(0, 0, 0), 0.3f);
                if (CitrusFramework.Singleton<KeplerGlobals>.Instance.defaultUIClose != null)
                    tweener.SetEase(CitrusFramework.Singleton<KeplerGlobals>.Instance.defaultUIClose);
                else
                    tweener.SetEase(Ease.Linear);
                tweener.OnComplete(() =>
                    {
                        if (CloseTween.onComplete != null)
                            CloseTween.onComplete.Invoke();
                    });
                AddHideTween(tweener, gp);
            }
            else if (CloseTween.onComplete != null)
                CloseTween.onComplete.Invoke();

        }
        else
        {
            enterAnimation.DORestartById("2");
        }

        if(Mask)
        {
            // The mask fades out over 0.5 s and only then is deactivated; a later Show in that
            // window kills this fade.
            Mask.GetComponent<Image>().DOFade(0, 0.5f).OnComplete(()=>
                {
                    Mask.SetActive(false);
                });
        }
        ToggleButtonActive(false);
    }

    private void AddShowTween(Tweener tweener, CanvasGroup gp)
    {
        // The scale tween is appended at time 0 and the fade is inserted at 0, so both 0.3 s
        // tweens run in parallel.
        Sequence seq = DOTween.Sequence();
        seq.Append(tweener);
        var fade = gp.DOFade(1f, 0.3f);
        // With no global fade-in ease, the fade keeps DOTween's default ease rather than Linear.
        if (CitrusFramework.Singleton<KeplerGlobals>.Instance.defaultUIFadeIn != null)
            fade.SetEase(CitrusFramework.Singleton<KeplerGlobals>.Instance.defaultUIFadeIn);
        seq.Insert(0f, fade);
    }

    private void AddHideTween(Tweener tweener, CanvasGroup gp)
    {
        Sequence seq = DOTween.Sequence();
        seq.Append(tweener);
        var fade = gp.DOFade(0f, 0.3f);
        if (CitrusFramework.Singleton<KeplerGlobals>.Instance.defaultUIFadeOut != null)
            fade.SetEase(CitrusFramework.Singleton<KeplerGlobals>.Instance.defaultUIFadeOut);
        // Mirrors AddShowTween: the shrink and the fade to alpha 0 start together and both last
        // 0.3 s.
        seq.Insert(0f, fade);
    }

    public virtual void PostClose()
    {
        this.gameObject.SetActive(false);
    }

    /// <summary>
    /// Keeps x and resets y. Example: (120, -340) becomes (120, 0).
    /// </summary>
    public virtual void ResetGrid()
    {
        if (gridRect != null)
        {
            Vector2 pos = gridRect.anchoredPosition;
            gridRect.anchoredPosition = new Vector2(pos.x, 0);
        }
    }

    /// <summary>
    /// Unlike Show, it does not activate the object. With bNoFade the mask turns on at its current
    /// alpha without fading.
    /// </summary>
    public virtual void CommonPopupShow(bool bNoFade = false)
    {

        CitrusFramework.CitrusEventManager.instance.Raise(new OverlayUpdateEvent(1));
        if (Mask){
            Mask.GetComponent<Image>().DOKill();
            Mask.SetActive(true);
            if(!bNoFade){
                Mask.GetComponent<Image>().DOFade(MaskMax, 0.5f);
            }
        }


        // t stays null when the default tween is used but no CanvasGroup is found; then nothing
        // animates and the enter tween's events do not fire, as in Show.
        Tweener t = null;
        if (EnterTween == null)
            EnterTween = enterAnimation.gameObject.GetComponents<DOTweenAnimation>()[0];
        if (CloseTween == null)
            CloseTween = enterAnimation.gameObject.GetComponents<DOTweenAnimation>()[1];
        if (UseDefaultEnterTween)
        {
            CanvasGroup gp = enterAnimation.gameObject.transform.GetComponentInParent<CanvasGroup>();
            if (gp != null)
            { 
                gp.alpha = 0;
                enterAnimation.gameObject.transform.localScale = Vector3.zero;
                t = enterAnimation.gameObject.transform.DOScale(new Vector3(1, 1, 1), 0.3f);
                if (CitrusFramework.Singleton<KeplerGlobals>.Instance.defaultUIEnter != null)
                    t.SetEase(CitrusFramework.Singleton<KeplerGlobals>.Instance.defaultUIEnter);
                else
                    t.SetEase(Ease.Linear);

                AddShowTween(t, gp);
            }
                
        }
        else
        {
            // The custom path moves the popup into place, (0, 0, -2000) locally, over 0.45 s and
            // uses the enter tween's ease curve.
            t = enterAnimation.gameObject.transform.DOLocalMove(new Vector3(0,0,-2000), 0.45f);
            t.SetEase(EnterTween.easeCurve);
        }
        // Enter events are hooked here for both paths, whereas Show leaves the custom path to the
        // component's own events.
        if (t != null)
        {
            t.OnPlay(() =>
                {
                    if (EnterTween.onPlay != null)
                        EnterTween.onPlay.Invoke();
                });
            t.OnComplete(() =>
                {
                    if (EnterTween.onComplete != null)
                        EnterTween.onComplete.Invoke();
                });
        }
        
        if (IfShowOpenSound())
        {
            CitrusFramework.Singleton<GameSoundManager>.Instance.Play(CitrusFramework.Singleton<GameSoundManager>.Instance.openSound, 0.1f, true, GameSoundManager.SFXPriority.Kickable, GameSoundManager.SFXSourceType.Basic);
        }
        ToggleButtonActive(true);
    }

    public virtual void CommonPopupClose()
    {
        CitrusFramework.CitrusEventManager.instance.Raise(new OverlayUpdateEvent(-1));
        if (Mask){

            Mask.GetComponent<Image>().DOFade(0, 0.5f).OnComplete(()=>
                {
                    Mask.SetActive(false);
                });

        }

        Tweener t = null;
        if (UseDefaultCloseTween)
        {
            CanvasGroup gp = enterAnimation.gameObject.transform.GetComponentInParent<CanvasGroup>();
            if (gp != null)
            { 
                t = enterAnimation.gameObject.transform.DOScale(new Vector3(0, 0, 0), 0.3f);
                if (CitrusFramework.Singleton<KeplerGlobals>.Instance.defaultUIClose != null)
                    t.SetEase(CitrusFramework.Singleton<KeplerGlobals>.Instance.defaultUIClose);
                else
                    t.SetEase(Ease.Linear);

                AddHideTween(t, gp);
            }

        }
        else
        {
            // The custom close moves the popup to local (0, 1800, -1000) over 0.45 s using the
            // close component's ease curve.
            t = enterAnimation.gameObject.transform.DOLocalMove(new Vector3(0, 1800, -1000), 0.45f);
            t.SetEase(CloseTween.easeCurve);
        }
        TweenCallback closed = () =>
            {
                if (CloseTween.onComplete != null)
                    CloseTween.onComplete.Invoke();
                // The view is returned to PoolManager instead of being deactivated through
                // PostClose.
                PoolManager.Despawn(this.transform);
            };
        // Without a tween (default close and no CanvasGroup) the popup is closed at once.
        if (t != null)
            t.OnComplete(closed);
        else
            closed();
        ToggleButtonActive(false);
    }

    /// <summary>
    /// Subclasses override this to open without the sound.
    /// </summary>
    public virtual bool IfShowOpenSound()
    { 
        return true; 
    }

	/// <summary>
	/// It sets Button.enabled, not the object, so buttons stay visible but ignore clicks. A null
	/// list or null entries are skipped.
	/// </summary>
	public virtual void ToggleButtonActive(bool bActive)
	{
		for (int i = 0; buttons != null && i < buttons.Count; i++) 
		{
            if (buttons[i] != null)
    			buttons [i].enabled = bActive;
		}
	}


}
