/*
 * Bouncing tutorial arrow. It stays hidden until a TutorialTextEndEvent, then moves up to fMax
 * below its start position and back, a fixed step each frame. A TutorialShowEvent hides it again.
 */
using UnityEngine;
using UnityEngine.UI;
using CitrusFramework;

public class UITutorialDownArrow : MonoBehaviour {
	bool				bOn;
	Image				image;
	bool				bDecreasing;
	float				initialOffset;
	RectTransform		rect;
	float				offsetValue; 
	float				fRate = 1.5f;
	float				fMax = 25f;

	void Awake () {
		image = GetComponent<Image> ();
		image.color = new Color (255f, 255f, 255f, 0f);
		rect = GetComponent<RectTransform>();
		initialOffset = rect.anchoredPosition.y;
	}
	
	void Update () {
	
		// After being turned off it keeps bouncing until the offset returns to 0, then stays at
		// its start position. With fRate 1.5 the offset runs 0, 1.5, … 24, then clamps at 25 and
		// turns back.
		if (offsetValue <= 0f && !bOn) return;

		if (bDecreasing)
			offsetValue -= fRate;
		else
			offsetValue += fRate;

		if (bDecreasing && offsetValue <= 0f) {
			offsetValue = 0f;
			bDecreasing = false;
		}

		if (!bDecreasing && offsetValue >= fMax) {
			offsetValue = fMax;
			bDecreasing = true;
		}

		rect.anchoredPosition = new Vector2 (rect.anchoredPosition.x, initialOffset - offsetValue);

	}

	/// <summary>
	/// Listeners follow the enabled state, so a disabled arrow misses both events.
	/// </summary>
	void OnEnable()
	{
		CitrusEventManager.instance.AddListener<TutorialShowEvent>(OnTutorialShowEvent);
		CitrusEventManager.instance.AddListener<TutorialTextEndEvent>(OnTutorialTextEndEvent);
	}

	void OnDisable()
	{
		CitrusEventManager.instance.RemoveListener<TutorialShowEvent>(OnTutorialShowEvent);
		CitrusEventManager.instance.RemoveListener<TutorialTextEndEvent>(OnTutorialTextEndEvent);
	}

	void OnTutorialShowEvent(TutorialShowEvent e)
	{
		bOn = false;
		image.color = new Color (255f, 255f, 255f, 0f);
	}

	void OnTutorialTextEndEvent(TutorialTextEndEvent e)
	{
		bOn = true;
		image.color = new Color (255f, 255f, 255f, 255f);
	}
}
