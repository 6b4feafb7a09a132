// Stand-in for DOTween Pro's DOTweenAnimation component: the host sets its fields; a restart runs a timed tween with its events.
using UnityEngine;
using UnityEngine.Events;

namespace DG.Tweening
{
    public abstract class ABSAnimationComponent : MonoBehaviour
    {
        public UnityEvent onPlay = new UnityEvent();
        public UnityEvent onComplete = new UnityEvent();
    }

    /// <summary>
    /// What the tween animates lives in scene data that does not exist here, so a restart only keeps time:
    /// it invokes onPlay, runs for delay + duration in the frame step, then invokes onComplete.
    /// </summary>
    public class DOTweenAnimation : ABSAnimationComponent
    {
        public string id = "";
        public float duration = 0.3f;
        public float delay;
        public Ease easeType = Ease.OutQuad;
        public AnimationCurve easeCurve;

        Tween tween;

        /// <summary>Restarts this component's tween.</summary>
        public void DORestart(bool fromHere = false)
        {
            if (tween != null) tween.Kill();
            var t = new Tweener(this, delay + duration);
            t.ease = Ease.Linear;
            t.onPlay = () => { if (onPlay != null) onPlay.Invoke(); };
            t.onComplete = () => { if (onComplete != null) onComplete.Invoke(); };
            tween = DOTween.Add(t);
        }

        /// <summary>Restarts the DOTweenAnimations on this GameObject whose id matches.</summary>
        public void DORestartById(string id)
        {
            foreach (var a in gameObject.GetComponents<DOTweenAnimation>())
                if (a != null && a.id == id) a.DORestart();
        }
    }
}
