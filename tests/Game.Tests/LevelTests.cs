/*
 * Plays levels through LevelScene and checks the results: how a tap changes moves, target counters
 * and the board, what a win saves and pays, the extra-moves offer, the fail view with its retry,
 * and quitting from the pause view. PlayOn is a simple player that several tests use to run play
 * until it ends. Each test starts from TestGame.NewDevice() before it loads a level.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

// A level played through GameMain as the scene runs it.
public class LevelTests
{
	/// <summary>
	/// Index of the level's first target, as TargetLeft and Counter take it; level 1 starts with 6
	/// pieces needed for it.
	/// </summary>
	const int Red = 0;

	[Fact]
	public void TapOnAGroupPopsItAndSpendsAMove_ALoneNodeSpendsNothing()
	{
		TestGame.NewDevice();
		LevelScene scene = LevelScene.Start(1);
		Assert.Equal(20, scene.MovesLeft);
		Assert.Equal(6, scene.TargetLeft(Red));
		Assert.Equal("6", scene.Counter(Red));

		// Level 1 starts with a red L of three at the top left; (2,0) is a lone blue.
		scene.Tap(2, 0);
		scene.Settle();
		// A tap that pops nothing spends no move, and the node stays where it was.
		Assert.Equal(20, scene.MovesLeft);
		Assert.Equal(PuzzleNodeInstance.NodeValue.Blue, scene.Node(2, 0).Value);

		List<PuzzleNodeInstance> group = scene.Group(0, 0);
		Assert.Equal(3, group.Count);
		scene.Tap(0, 0);
		scene.Settle();

		Assert.Equal(19, scene.MovesLeft);
		Assert.Equal(3, scene.TargetLeft(Red));
		// The shown text is read only after one more frame, while TargetLeft is read right after
		// Settle.
		Host.Step();
		Assert.Equal("3", scene.Counter(Red));
		// Every popped node has lost its scene view.
		Assert.All(group, n => Assert.Null(n.SceneNode));
		// The board is full again with resting nodes.
		for (int x = 0; x < 6; ++x)
			for (int y = 0; y < 6; ++y)
				Assert.True(scene.Node(x, y).IsInState(GamePuzzleNodeFSM.StateUniqueId.Idle));
		Assert.True(scene.Main.Level.GameScore > 0);
	}

	/// <summary>
	/// Taps the group with most pieces the targets still need (then the largest) until play ends.
	/// </summary>
	static void PlayOn(LevelScene scene, int taps = int.MaxValue)
	{
		// Stops when play ends or after the given number of taps; the default of int.MaxValue
		// leaves only the first limit.
		PuzzleGameLevel level = scene.Main.Level;
		while (scene.Main.IsGameRunning() && taps-- > 0)
		{
			// Only the types of targets that still need pieces count, so finished targets stop
			// steering the choice.
			var targets = level.Targets.Where((t, i) => level.GetTargetCounter(i) > 0).Select(t => t.Type).ToList();
			int bestX = -1, bestY = -1, best = -1;
			for (int x = 0; x < scene.Board.Width; ++x)
			{
				for (int y = 0; y < scene.Board.Height; ++y)
				{
					List<PuzzleNodeInstance> group = scene.Group(x, y);
					// Pieces a target needs weigh 100 each and group size breaks ties. Example: a
					// group of 4 with 3 wanted pieces scores 304 and beats a group of 10 with
					// none, which scores 10.
					int value = group.Count(n => targets.Contains(scene.Main.GetTargetType(n))) * 100 + group.Count;
					// Strictly greater keeps the first best group in scan order, with x in the
					// outer loop and y in the inner.
					if (group.Count > 0 && value > best)
					{
						best = value;
						bestX = x;
						bestY = y;
					}
				}
			}
			// Any group that can pop scores at least 1, so best stays -1 only when nothing on the
			// board can pop.
			Assert.True(best > 0, "no move on the board");
			scene.Tap(bestX, bestY);
			scene.Settle();
		}
	}

	[Fact]
	public void PlayingToTheTargetsWinsAndSavesStarsScoreAndTheClearedLevel()
	{
		TestGame.NewDevice();
		LevelScene scene = LevelScene.Start(1);
		PlayOn(scene);
		Assert.True(scene.Main.Level.TrueForWin);
		Assert.True(scene.MovesLeft > 0);

		// Moves left turn into items that go off, then the end panel opens.
		Assert.True(Host.RunUntil(() => scene.End.gameObject.activeSelf && scene.Main.State == GameMain.GameState.None
			&& scene.End.Stars[0].color.a > 0f, 3000));
		// Stars and score are read from the level once the end panel is showing.
		int stars = scene.Main.Level.GetStarsNum();
		int score = scene.Main.Level.GameScore;
		Assert.InRange(stars, 1, 3);
		Assert.True(score >= scene.Main.Level.LData.MLevelData.star1);

		// After a restart, these values can only come from what was saved.
		TestGame.Restart();
		Assert.Equal(1, UserStatusManager.Instance.GetClearedLevel());
		Assert.Equal(stars, UserDataManager.Instance.LevelDataSave.GetLevelStarNum(1));
		Assert.Equal(score, UserDataManager.Instance.LevelDataSave.GetLevelScores(1));
	}

	[Fact]
	public void AFirstWinBelowTheOneStarScorePaysTheOneStarReward()
	{
		TestGame.NewDevice();
		LevelScene scene = LevelScene.Start(1);
		LevelData.MainLevelData data = scene.Main.Level.LData.MLevelData;
		// Thresholds above any score in reach, so the win scores below one star.
		data.star1 = 100000;
		data.star2 = 200000;
		data.star3 = 300000;
		int gold = UserItemManager.Instance.GetCount(0);
		PlayOn(scene);
		Assert.True(Host.RunUntil(() => scene.End.gameObject.activeSelf && scene.Main.State == GameMain.GameState.None, 3000));

		// Lifted to one star: the star-1 reward (20 of item 0), not the repeat reward (5).
		Assert.Equal(1, scene.Main.Level.GetStarsNum());
		Assert.Equal(gold + data.star1Count[0], UserItemManager.Instance.GetCount(0));
	}

	[Fact]
	public void OutOfMovesOffersFiveMoreForDiamondsOrAVideo_DecliningShowsTheFailView_RetryTakesALife()
	{
		TestGame.NewDevice();
		// Full lives, as the map counts them up; the level start takes one.
		UserStatusManager.Instance.CheckUpdateStamina();
		int full = UserItemManager.Instance.GetCount(UserItemManager.staminaId);
		LevelScene scene = LevelScene.Start(2);
		int lives = UserItemManager.Instance.GetCount(UserItemManager.staminaId);
		// Starting the level spends one life.
		Assert.Equal(full - 1, lives);
		PlayOn(scene);
		Assert.Equal(0, scene.MovesLeft);
		Assert.False(scene.Main.Level.TrueForWin);

		// Running out of moves first shows the extra-moves offer, not the fail view.
		Assert.True(Host.RunUntil(() => scene.PlusStep.gameObject.activeSelf, 300));
		Assert.False(scene.Fail.gameObject.activeSelf);
		// Five more moves for diamonds, then by the video: play goes on and runs out again.
		UserItemManager.Instance.AddItem(UserItemManager.diamondId, 10);
		scene.PlusStep.BuySteps();
		// Starting from 10 diamonds, one left means the five moves cost 9.
		Assert.Equal(1, UserItemManager.Instance.GetCount(UserItemManager.diamondId));
		FiveMoreMoves(scene);
		scene.PlusStep.WatchAd();
		FiveMoreMoves(scene);
		scene.PlusStep.GiveUp();
		Assert.True(Host.RunUntil(() => scene.Fail.gameObject.activeSelf, 300));
		Assert.True(Host.RunUntil(() => !scene.PlusStep.gameObject.activeSelf, 300));

		scene.Fail.Retry();
		Assert.True(Host.RunUntil(() => scene.LoadLevel.gameObject.activeSelf, 300));
		Assert.False(scene.Fail.gameObject.activeSelf);
		scene.LoadLevel.StartLevel();
		Assert.True(Host.RunUntil(() => UnityEngine.SceneManagement.SceneManager.LastLoadedScene == UILoadLevelManager.PuzzleScene, 300));
		// The retry has not yet spent a life at this point.
		Assert.Equal(lives, UserItemManager.Instance.GetCount(UserItemManager.staminaId));

		scene = scene.Reload();
		Assert.Equal(2, scene.Main.Level.Id);
		// Only the reloaded level's start takes the life.
		Assert.Equal(lives - 1, UserItemManager.Instance.GetCount(UserItemManager.staminaId));
	}

	/// <summary>
	/// The offer taken: five moves left, a tap spends one, and the last one brings the offer back.
	/// </summary>
	static void FiveMoreMoves(LevelScene scene)
	{
		Assert.True(Host.RunUntil(() => scene.Main.CanPlayerClick(), 300));
		Assert.Equal(5, scene.MovesLeft);
		PlayOn(scene, 1);
		Assert.Equal(4, scene.MovesLeft);
		PlayOn(scene);
		Assert.Equal(0, scene.MovesLeft);
		Assert.False(scene.Main.Level.TrueForWin);
		// The view closes before it opens again; waiting only for it to be open would pass at once
		// on the old view.
		Assert.True(Host.RunUntil(() => !scene.PlusStep.gameObject.activeSelf, 300));
		Assert.True(Host.RunUntil(() => scene.PlusStep.gameObject.activeSelf, 300));
	}

	[Fact]
	public void QuittingFromThePauseViewLosesTheLevel_TheFailViewLeavesForTheMap()
	{
		TestGame.NewDevice();
		LevelScene scene = LevelScene.Start(1);
		scene.Hub.ShowPauseView();
		Assert.True(scene.Pause.Mask.activeSelf);
		// Runs past the 0.3 s show clip, so its PostShow event has been sent before quitting.
		Host.RunFor(0.5f);
		scene.Pause.QuitLevel();

		UIConfirmation leave = null;
		// The lambda stores the popup it found, so the test can use it after the wait.
		Assert.True(Host.RunUntil(() => (leave = Object.FindObjectOfType<UIConfirmation>()) != null, 300));
		Assert.Equal("LeaveConfirmation", leave.name);
		leave.Yes();
		Assert.True(Host.RunUntil(() => scene.Fail.gameObject.activeSelf, 300));
		Assert.False(scene.Main.Level.TrueForWin);
		Assert.False(leave.gameObject.activeInHierarchy);

		scene.Fail.QuitLevel();
		Assert.True(Host.RunUntil(() => UnityEngine.SceneManagement.SceneManager.LastLoadedScene == UILoadLevelManager.MainMenuScene, 300));
		// Losing a level records no cleared level.
		Assert.Equal(0, UserStatusManager.Instance.GetClearedLevel());
	}
}
