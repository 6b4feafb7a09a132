/*
 * Runs the loading scene to its Play button and checks which scene Play loads, read from
 * SceneManager.LastLoadedScene, for new and returning players.
 */
using CitrusFramework;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// The loading scene from Awake to the Play press.
public class StartTests
{
	[Fact]
	public void FreshPlayerGoesToLevelOneAndTheSaveKeepsIt()
	{
		TestGame.NewDevice();
		LoadingScene scene = TestGame.RunToPlay();
		Assert.True(scene.Login.gameObject.activeSelf);

		scene.Play.onClick.Invoke();
		// A fresh player starts at level one with the cat character, and after a restart the saved
		// last visited level is 1.
		Assert.Equal(UILoadLevelManager.PuzzleScene, SceneManager.LastLoadedScene);
		Assert.Equal("Character_cat", GameLevelManager.Instance.PetPrefeb);

		TestGame.Restart();
		Assert.Equal(1, UserStatusManager.Instance.GetLastVisitedLevel());
	}

	[Fact]
	public void PlayerWithAClearedLevelGoesToTheMap()
	{
		TestGame.NewDevice();
		// Saved before Restart, so the loading scene starts as a returning player.
		UserStatusManager.Instance.TryToSetClearedLevel(2);
		TestGame.Restart();
		LoadingScene scene = TestGame.RunToPlay();

		scene.Play.onClick.Invoke();
		Assert.Equal(UILoadLevelManager.MainMenuScene, SceneManager.LastLoadedScene);
	}

	[Fact]
	public void LoginEventHidesTheLoginButton()
	{
		TestGame.NewDevice();
		LoadingScene scene = TestGame.RunToPlay();
		CitrusEventManager.instance.Raise(new FacebookLogInEvent());
		Assert.False(scene.Login.gameObject.activeSelf);
	}
}
