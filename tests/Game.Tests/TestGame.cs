using System;
using System.IO;
using System.Reflection;
using UnityEngine;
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

	// An address on the game-server stand-in.
	public static string ServerUrl(string path)
	{
		return Environment.GetEnvironmentVariable("GAME_SERVER_URL").TrimEnd('/') + "/" + path;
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

	/// <summary>
	/// The game's start: the loading scene run to its Play button.
	/// </summary>
	public static LoadingScene RunToPlay()
	{
		LoadingScene scene = LoadingScene.Build();
		Assert.True(Host.RunUntil(() => scene.Play.gameObject.activeInHierarchy, 1500));
		return scene;
	}
}
