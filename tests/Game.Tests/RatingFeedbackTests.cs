/*
 * Drives the rating prompt and the feedback popup without their prefabs. BuildView assembles each
 * view by hand, ShowRating opens the rating popup and lets its enter tween run, and
 * ServerFeedbackCount counts entries on the test server that carry a unique mark. The rating test
 * checks the recorded reward, the store link and closing on resume. The feedback test checks that
 * a send without an email is refused, and that a send with one reaches the server exactly once and
 * closes both popups.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text.Json.Nodes;
using CitrusFramework;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The rating prompt and the feedback form.
public class RatingFeedbackTests
{
	// A popup as its prefab holds it: a canvas group, the enter and close tweens, the close tween
	// ending in PostClose.
	static T BuildView<T>(string name) where T : UIMoveAnimationView
	{
		var go = new GameObject(name);
		// Unity holds back Awake and OnEnable of components on an inactive object until it is
		// activated, so the fields set below are in place first.
		go.SetActive(false);
		go.AddComponent<CanvasGroup>();
		T view = go.AddComponent<T>();
		var tweens = new GameObject("Tweens");
		tweens.transform.SetParent(go.transform, false);
		view.enterAnimation = tweens.AddComponent<DOTweenAnimation>();
		// The second tween is the close animation. Its completion calls PostClose, so a close only
		// finishes while frames run, which is why the tests wait before checking activeSelf.
		tweens.AddComponent<DOTweenAnimation>().onComplete.AddListener(view.PostClose);
		return view;
	}

	static UIRating ShowRating()
	{
		UIRating rating = BuildView<UIRating>("RatingView");
		// Set before Show, because Show writes the "+10" reward into it.
		rating.rewardText = new GameObject("Reward").AddComponent<Text>();
		rating.Show();
		Host.RunFor(0.5f);
		return rating;
	}

	static int ServerFeedbackCount(string mark)
	{
		using (var http = new HttpClient())
		{
			string url = TestGame.ServerUrl("test/feedback");
			var all = JsonNode.Parse(http.GetStringAsync(url).Result).AsArray();
			// A mark that is new each run keeps feedback from other runs from being counted.
			return all.Count(f => f.ToJsonString().Contains(mark));
		}
	}

	[Fact]
	public void RatingRecordsItsRewardOpensTheStoreAndClosesOnResume()
	{
		TestGame.NewDevice();
		UIRating rating = ShowRating();
		Assert.Equal("+10", rating.rewardText.text);

		rating.GotoRate();
		Assert.Equal(10, UserStatusManager.Instance.GetRatingReward());
		Assert.Equal(1, UserStatusManager.Instance.GetRatingTime());
		Assert.Equal("market://details?id=com.example.puzzlegame", Application.LastOpenedURL);

		// A pause and resume stands in for returning from the store, which is what closes the
		// prompt.
		Host.Pause(true);
		Host.Pause(false);
		Host.RunFor(0.5f);
		Assert.False(rating.gameObject.activeSelf);
	}

	[Fact]
	public void FeedbackNeedsAnEmailThenReachesTheServerAndClosesTheRatingPrompt()
	{
		TestGame.NewDevice();
		var messages = new List<string>();
		CitrusEventManager.instance.AddListener<ShowMessageEvent>(e => messages.Add(e.message));
		UIRating rating = ShowRating();
		UIFeedback feedback = BuildView<UIFeedback>("FeedbackView");
		feedback.input = new GameObject("Input").AddComponent<InputField>();
		feedback.email = new GameObject("Email").AddComponent<InputField>();
		feedback.Show();
		Host.RunFor(0.5f);

		string mark = Guid.NewGuid().ToString("N");
		feedback.input.text = "The map does not scroll past world two " + mark;
		feedback.SendMessage();
		// A single message and a feedback count still at 0 show that the missing email stopped the
		// send.
		Assert.Equal(new[] { "Feedback_Email_Empty" }, messages);
		Assert.Equal(0, UserStatusManager.Instance.GetFeedback());

		feedback.email.text = "player@example.com";
		feedback.SendMessage();
		// The server is polled only every tenth frame, to limit HTTP requests during the wait.
		Assert.True(Host.RunUntil(() => Host.Frame % 10 == 0 && ServerFeedbackCount(mark) > 0, 300));
		Assert.Equal(1, ServerFeedbackCount(mark));
		Assert.Equal(1, UserStatusManager.Instance.GetFeedback());
		Host.RunFor(0.5f);
		Assert.False(rating.gameObject.activeSelf);
		Assert.False(feedback.gameObject.activeSelf);
	}
}
