using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Scene changes: the puzzle level, the map and the quest board. The fader covers the screen while
/// the next scene loads.
/// </summary>
public static class UILoadLevelManager
{
	public const string PuzzleScene = "GameMain";
	public const string MainMenuScene = "MainMenu";
	public const string QuestScene = "GameQuest";

	public static void LoadLevle(Transform fader, bool async)
	{
		Load(PuzzleScene, fader, async);
	}

	public static void LoadMainMenu(bool async, Transform fader)
	{
		Load(MainMenuScene, fader, async);
	}

	public static void LoadQuest(bool async)
	{
		Load(QuestScene, null, async);
	}

	static void Load(string scene, Transform fader, bool async)
	{
		if (fader != null)
			fader.gameObject.SetActive(true);
		if (async)
			SceneManager.LoadSceneAsync(scene);
		else
			SceneManager.LoadScene(scene);
	}
}
