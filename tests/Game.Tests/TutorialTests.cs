using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static SceneObjects;

// The tutorial.
public class TutorialTests
{
	/// <summary>
	/// A level's scene whose tutorial object has its box (typed text, next button) and mask.
	/// </summary>
	static LevelScene LevelWithTutorial(int level, out UITutorialBox box)
	{
		LevelScene scene = LevelScene.Load(level);
		GameTutorialMain main = scene.Root.transform.Find("TutorialMain").GetComponent<GameTutorialMain>();
		GameObject go = Child(main.transform, "TutorialBox", false);
		box = go.AddComponent<UITutorialBox>();
		go.AddComponent<Animator>();
		box.normalText = Child(go, "Text").AddComponent<Text>();
		box.normalText.gameObject.AddComponent<TypeEffect>().charsPerSecond = 60;
		box.extraText = Child(go, "Extra").AddComponent<Text>();
		main.Box = box;

		GameObject mask = Child(main.transform, "TutorialMask", false);
		main.Mask = mask.AddComponent<UITutorialMask>();
		main.Mask.anim = mask.AddComponent<Animator>();
		main.Mask.content = Child(mask, "Shield");
		scene.Begin();
		return scene;
	}

	static void TypeToEnd(UITutorialBox box, string text)
	{
		Assert.True(Host.RunUntil(() => box.normalText.text == text, 600));
		Host.Step();
	}

	[Fact]
	public void ALevelsChapterStartsOnEntering_WaitsForItsTap_AndOnceDoneNeverRunsAgain()
	{
		TestGame.NewDevice();
		// The player's lists sized by the data, as the loading scene does.
		UserStatusManager.Instance.RefreshStatus();
		Assert.Equal(-1L, UserStatusManager.Instance.GetTutorials()[0]);
		UITutorialBox box;
		LevelScene scene = LevelWithTutorial(1, out box);
		Assert.Equal(0L, UserStatusManager.Instance.GetTutorials()[0]);
		Assert.True(box.gameObject.activeSelf);
		string first = I2.Loc.ScriptLocalization.Get("Tutorial/1_1");
		Assert.NotEqual("Tutorial/1_1", first);

		// A tap while it types skips to the whole text.
		Host.Step(2);
		Assert.NotEqual(first, box.normalText.text);
		box.NextButtonPressed();
		Host.Step(2);
		Assert.Equal(first, box.normalText.text);

		// A tap on the board is not the step's button.
		scene.Tap(0, 0);
		scene.Settle();
		Assert.Equal(first, box.normalText.text);
		Assert.Equal(0L, UserStatusManager.Instance.GetTutorials()[0]);

		box.NextButtonPressed();
		TypeToEnd(box, I2.Loc.ScriptLocalization.Get("Tutorial/1_2"));
		box.NextButtonPressed();
		Assert.Equal(1L, UserStatusManager.Instance.GetTutorials()[0]);
		Assert.False(box.gameObject.activeSelf);

		TestGame.Restart();
		LevelWithTutorial(1, out box);
		Assert.Equal(1L, UserStatusManager.Instance.GetTutorials()[0]);
		Assert.False(box.gameObject.activeSelf);
	}
}
