using System;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Runs the loading scene frame by frame, prints the loading text as it changes, presses Play and
/// prints the scene the game asks for.
/// </summary>
public static class Program
{
	public static int Main(string[] args)
	{
		LoadingScene scene = LoadingScene.Build();
		string shown = null;
		bool ready = Host.RunUntil(() =>
		{
			string text = scene.LoadingText.gameObject.activeInHierarchy ? scene.LoadingText.text
				: scene.WelcomeText.gameObject.activeInHierarchy ? scene.WelcomeText.text : null;
			if (!string.IsNullOrEmpty(text) && text != shown)
				Console.WriteLine(shown = text);
			return scene.Play.gameObject.activeInHierarchy;
		}, 3000);
		if (!ready)
		{
			Console.WriteLine("Play never showed");
			return 1;
		}
		Console.WriteLine("Play shown; Login " + (scene.Login.gameObject.activeSelf ? "shown" : "hidden"));
		scene.Play.onClick.Invoke();
		Host.Step();
		Console.WriteLine("Scene asked for: " + SceneManager.LastLoadedScene);
		return 0;
	}
}
