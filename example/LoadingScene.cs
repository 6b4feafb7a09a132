/*
 * Builds the GameLoading scene in code: an inactive root carrying GameInitLoading, its child
 * objects, and the component's serialized references, which are filled by name through
 * Host.SetField. The root is switched on last. The returned LoadingScene keeps Play, Login and the
 * two texts so a caller can read and press them. Play and Login are active themselves but sit
 * under Content, which starts hidden, so they are not active in the hierarchy until Content is
 * activated.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using static SceneObjects;

/// <summary>
/// The engine's part of the loading scene: the scene object with GameInitLoading and the objects
/// its serialized fields reference, as the scene file would hold them.
/// </summary>
public class LoadingScene
{
	public GameInitLoading Main;
	public Button Play;
	public Button Login;
	public Text LoadingText;
	public Text WelcomeText;

	public static LoadingScene Build()
	{
		UnityEngine.SceneManagement.SceneManager.SetActiveSceneName("GameLoading");
		var scene = new LoadingScene();
		var root = new GameObject("GameInitLoading");
		// In Unity, Awake and OnEnable of a component added to an inactive object wait until the
		// object is activated at the end of Build, so they run with every field already set.
		root.SetActive(false);
		scene.Main = root.AddComponent<GameInitLoading>();

		GameObject loadingBar = Child(root, "LoadingBar", false);
		GameObject content = Child(root, "Content", false);
		scene.Play = Child(content, "Play", true).AddComponent<Button>();
		scene.Login = Child(content, "Login", true).AddComponent<Button>();
		scene.LoadingText = Child(root, "LoadingText", false).AddComponent<Text>();
		scene.WelcomeText = Child(root, "WelcomeText", true).AddComponent<Text>();
		scene.WelcomeText.text = "Welcome";

		// Each string must match a GameInitLoading field name.
		Host.SetField(scene.Main, "LoadingAnim", Child(root, "LoadingAnim", true));
		Host.SetField(scene.Main, "LoadingInfo", Child(root, "LoadingInfo", true));
		Host.SetField(scene.Main, "JumpToNextScene", scene.Play);
		Host.SetField(scene.Main, "LogInFacebookButton", scene.Login);
		Host.SetField(scene.Main, "FadeLayer", Child(root, "FadeLayer", false).transform);
		Host.SetField(scene.Main, "Content", content);
		Host.SetField(scene.Main, "LoadingBar", loadingBar);
		Host.SetField(scene.Main, "Bar", Child(loadingBar, "Bar", true).AddComponent<Image>());
		Host.SetField(scene.Main, "LoadingTxt", scene.LoadingText);
		Host.SetField(scene.Main, "WelcomeText", scene.WelcomeText);
		scene.Main.root = root.transform;
		scene.Main.FaderLayer = Child(root, "FaderLayer", false).transform;
		Host.SetField(scene.Main, "HiliteLayer", Child(root, "HiliteLayer", true).transform);
		Host.SetField(scene.Main, "BGMClip", Resources.Load<AudioClip>("Sound/BGM/Loading"));
		Host.SetField(scene.Main, "Pools", new List<GameObject>());
		scene.Main.CurrentSceneType = UnityScene.SceneType.GameLoading;

		root.SetActive(true);
		return scene;
	}
}
