using UnityEngine;
using Xunit;

// Comics.
public class ComicTests
{
	/// <summary>
	/// A level's scene with the comic page at the level start: its "Play" clip ends in
	/// GameAnimationSceneEndBehaviour.
	/// </summary>
	static UIComic LevelWithComic(int level, out Animator anim)
	{
		LevelScene scene = LevelScene.Load(level);
		GameObject go = new GameObject("Comic");
		go.transform.SetParent(scene.Main.UltraTopLayer, false);
		anim = go.AddComponent<Animator>();
		anim.AddState("Play", 2f);
		anim.AddBehaviour("Play", ScriptableObject.CreateInstance<GameAnimationSceneEndBehaviour>());
		UIComic comic = go.AddComponent<UIComic>();
		scene.Begin();
		return comic;
	}

	[Fact]
	public void AComicPlaysOnItsLevelOnce_NotAgainAfterItCompleted()
	{
		TestGame.NewDevice();
		// The player's lists sized by the data, as the loading scene does.
		UserStatusManager.Instance.RefreshStatus();
		GameDataComic data = GameComicManager.Instance.GetComicByLevelAndLocation(1, "Start");
		Assert.Equal(-1, UserStatusManager.Instance.GetComics()[data.Id]);
		Animator anim;
		UIComic comic = LevelWithComic(1, out anim);
		Assert.True(comic.IsPlaying());
		Assert.Equal("Play", anim.CurrentState);

		Assert.True(Host.RunUntil(() => !comic.gameObject.activeSelf, 600));
		Assert.Equal(1, UserStatusManager.Instance.GetComics()[data.Id]);

		TestGame.Restart();
		comic = LevelWithComic(1, out anim);
		Assert.False(comic.IsPlaying());
		Assert.NotEqual("Play", anim.CurrentState);
	}
}
