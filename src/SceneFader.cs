/*
 * Covers or uncovers the scene with a full-screen image when a SceneFaderEvent arrives: the image
 * is shown, any running fade is stopped, and it fades to opaque or clear, staying active
 * afterwards only when it covers.
 */
using UnityEngine;
using UnityEngine.UI;
using CitrusFramework;
using DG.Tweening;

/// <summary>
/// Full-screen cover: FadeIn covers the scene, FadeOut uncovers it.
/// </summary>
public class SceneFader : MonoBehaviour
{
	public class SceneFaderEvent : CitrusGameEvent
	{
		public enum Mode
		{
			FadeIn,
			FadeOut
		}

		public Mode mode;
		public float duration;

		public SceneFaderEvent(Mode mode, float duration = 0.5f)
		{
			this.mode = mode;
			this.duration = duration;
		}
	}

	[SerializeField]
	private Image FadeImage;

	void OnEnable()
	{
		CitrusEventManager.instance.AddListener<SceneFaderEvent>(OnSceneFaderEvent, false);
	}

	void OnDisable()
	{
		CitrusEventManager.instance.RemoveListener<SceneFaderEvent>(OnSceneFaderEvent);
	}

	void OnSceneFaderEvent(SceneFaderEvent e)
	{
		bool cover = e.mode == SceneFaderEvent.Mode.FadeIn;
		FadeImage.gameObject.SetActive(true);
		// Killing the earlier fade keeps its completion from hiding the image during a new cover.
		FadeImage.DOKill();
		FadeImage.DOFade(cover ? 1f : 0f, e.duration).OnComplete(() =>
		{
			FadeImage.gameObject.SetActive(cover);
		});
	}
}
