/*
 * Checks UITutorialDownArrow through the event bus and the frame step. The arrow turns visible on
 * a text-end event, moves down over frames and ignores events while inactive. Dispose resets Host
 * after each test, so no listener or state carries into the next.
 */
using CitrusFramework;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The event bus and the frame step, through a scene component of the game.
public class EventSceneTests : System.IDisposable
{
	public void Dispose()
	{
		Host.Reset();
	}

	[Fact]
	public void TutorialArrowShowsOnTextEndBobsAndStopsListeningWhenInactive()
	{
		var go = new GameObject("Arrow");
		var image = go.AddComponent<Image>();
		var rect = (RectTransform)go.transform;
		go.AddComponent<UITutorialDownArrow>();
		Assert.Equal(0f, image.color.a);

		CitrusEventManager.instance.Raise(new TutorialTextEndEvent());
		Assert.Equal(255f, image.color.a);
		float start = rect.anchoredPosition.y;
		Host.Step(4);
		// Four frames lower the arrow by 6. The comparison uses three decimal places.
		Assert.Equal(start - 6f, rect.anchoredPosition.y, 3);

		go.SetActive(false);
		CitrusEventManager.instance.Raise(new TutorialShowEvent());
		// The inactive arrow ignores the show event, so its alpha stays 255.
		Assert.Equal(255f, image.color.a);

		go.SetActive(true);
		CitrusEventManager.instance.Raise(new TutorialShowEvent());
		Assert.Equal(0f, image.color.a);
	}
}
