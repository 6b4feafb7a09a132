/*
 * Checks that a login on a later day resets the daily achievement's progress while a lasting one
 * keeps its value. It then builds the achievement view by hand and reads the progress captions of
 * its rows. BuildView wires a row prefab and a grid into UIAchievement through Host.SetField, so
 * Show fills the grid from the player's saved achievements.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// Achievements, daily ones reset on a new day's login.
public class AchievementTests
{
	static UIAchievement BuildView()
	{
		// The row prefab carries Name and Progress captions, which the test later finds by name
		// under each grid child.
		var row = Host.CreatePrefab("AchievementRow");
		var cell = row.AddComponent<UIObject>();
		cell.TopInfo = Caption(row, "Name");
		cell.BottomInfo = Caption(row, "Progress");

		var go = new GameObject("AchievementView");
		go.SetActive(false);
		go.AddComponent<CanvasGroup>();
		var view = go.AddComponent<UIAchievement>();
		var tweens = new GameObject("Tweens");
		tweens.transform.SetParent(go.transform, false);
		view.enterAnimation = tweens.AddComponent<DG.Tweening.DOTweenAnimation>();
		tweens.AddComponent<DG.Tweening.DOTweenAnimation>();
		var grid = new GameObject("Grid");
		grid.transform.SetParent(go.transform, false);
		Host.SetField(view, "grid", grid.transform);
		Host.SetField(view, "rowPrefab", cell);
		return view;
	}

	static Transform Caption(GameObject parent, string name)
	{
		var go = new GameObject(name);
		go.transform.SetParent(parent.transform, false);
		go.AddComponent<Text>();
		return go.transform;
	}

	[Fact]
	public void DailyAchievementFromYesterdayIsResetOnTodaysLoginAndALastingOneIsKept()
	{
		TestGame.NewDevice();
		// The first session runs on yesterday's date, so the login after the restart falls on a
		// new day.
		UnbiasedTime.SetNow(DateTime.Now.AddDays(-1));
		TestGame.RunToPlay();
		UserStatusManager.Instance.SetAchievement(0, 3);
		UserStatusManager.Instance.SetAchievement(1, 5);

		TestGame.Restart();
		TestGame.RunToPlay();
		// Index 0 is the daily achievement, dropped from 3 to -1. Index 1 keeps 5. Its row below
		// shows "0" for the stored -1.
		Assert.Equal(new[] { -1, 5 }, UserStatusManager.Instance.GetAchievements());

		UIAchievement view = BuildView();
		view.Show();
		Transform grid = view.transform.Find("Grid");
		Assert.Equal(2, grid.childCount);
		Assert.Equal("0", grid.GetChild(0).Find("Progress").GetComponent<Text>().text);
		Assert.Equal("5", grid.GetChild(1).Find("Progress").GetComponent<Text>().text);
	}
}
