using System;
using System.IO;
using System.Reflection;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// The host's part for the tests: a new device (own save folder) or a restart of the game.
/// </summary>
public static class TestGame
{
	static TestGame()
	{
		// The game talks to the local server stand-in, never to the address written in the code.
		if (string.IsNullOrEmpty(Environment.GetEnvironmentVariable("GAME_SERVER_URL")))
			Environment.SetEnvironmentVariable("GAME_SERVER_URL", "http://127.0.0.1:8686/");
	}

	public static string NewDevice()
	{
		string dir = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
		Environment.SetEnvironmentVariable("GAME_DATA_DIR", dir);
		Restart();
		return dir;
	}

	/// <summary>
	/// As if the process started again: no objects, and every static manager built anew.
	/// </summary>
	public static void Restart()
	{
		Host.Reset();
		foreach (Type type in typeof(GameInitLoading).Assembly.GetTypes())
		{
			foreach (FieldInfo field in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
			{
				if (field.FieldType == type && !field.IsInitOnly && !field.IsLiteral && !type.ContainsGenericParameters)
					field.SetValue(null, null);
			}
		}
		Facebook.Unity.FB.ResetSession();
		Facebook.Unity.FB.SettingsPath = null;
		UnbiasedTime.ResetNow();
		GoogleMobileAds.Api.RewardBasedVideoAd.ResetInstance();
		GoogleMobileAds.Api.RewardBasedVideoAd.FailToLoad = false;
		GoogleMobileAds.Api.RewardBasedVideoAd.CloseEarly = false;
		Host.ThrowOnError = true;
		// Draws repeat from run to run.
		UnityEngine.Random.InitState(0);
	}
}

/// <summary>
/// Objects as a scene file or a prefab holds them, for the scene builders and the tests.
/// </summary>
public static class SceneObjects
{
	public static GameObject Child(Transform parent, string name, bool active = true)
	{
		var go = new GameObject(name);
		go.transform.SetParent(parent, false);
		go.SetActive(active);
		return go;
	}

	public static GameObject Child(GameObject parent, string name, bool active = true)
	{
		return Child(parent.transform, name, active);
	}

	/// <summary>
	/// A popup view T on go as its prefab holds it: a CanvasGroup, the enter and close tweens (which
	/// end in PostShow and PostClose; a clone of a prefab gets them without these listeners) and a mask.
	/// </summary>
	public static T Popup<T>(GameObject go) where T : UIMoveAnimationView
	{
		go.AddComponent<CanvasGroup>();
		T view = go.AddComponent<T>();
		GameObject content = Child(go, "Content");
		view.enterAnimation = content.AddComponent<DOTweenAnimation>();
		view.enterAnimation.onComplete.AddListener(view.PostShow);
		content.AddComponent<DOTweenAnimation>().onComplete.AddListener(view.PostClose);
		view.Mask = Child(go, "Mask", false);
		view.Mask.AddComponent<Image>();
		return view;
	}
}
