/*
 * Checks the music and sound settings and the effect cooldown against a GameSoundManager built by
 * hand, whose own AudioSource carries the music and whose child FX source takes one-shot effects,
 * counted by OneShotCount. The pause view's buttons turn the settings off, and a restart followed
 * by a fresh build shows whether they were kept.
 */
using System.Collections.Generic;
using CitrusFramework;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static SceneObjects;

// Music and sound settings, the BGM and SFX cooldowns.
public class SoundTests
{
	// The sound manager as the scene holds it: BGM on its own source, effects on a child source.
	static GameSoundManager BuildSoundManager(out AudioSource bgm, out AudioSource fx)
	{
		// Kept inactive while its fields are set, so the manager's Awake runs only at
		// SetActive(true), once FXSource and ForceBasicSources are in place.
		var go = new GameObject("GameSoundManager");
		go.SetActive(false);
		var sound = go.AddComponent<GameSoundManager>();
		// Read from the same object rather than added, so bgm is null unless adding
		// GameSoundManager brought an AudioSource.
		bgm = go.GetComponent<AudioSource>();
		var fxObject = new GameObject("FX");
		fxObject.transform.SetParent(go.transform, false);
		fx = fxObject.AddComponent<AudioSource>();
		Host.SetField(sound, "FXSource", fx);
		Host.SetField(sound, "ForceBasicSources", new[] { fxObject.AddComponent<AudioSource>() });
		go.SetActive(true);
		return sound;
	}

	static UIPuzzleGamePause BuildPauseView()
	{
		new GameObject("GameTutorialMain").AddComponent<GameTutorialMain>();
		var go = new GameObject("PauseView");
		go.SetActive(false);
		var pause = go.AddComponent<UIPuzzleGamePause>();
		pause.Musics = new List<Button> { Child(go, "MusicOn").AddComponent<Button>(), Child(go, "MusicOff").AddComponent<Button>() };
		pause.Sounds = new List<Button> { Child(go, "SoundOn").AddComponent<Button>(), Child(go, "SoundOff").AddComponent<Button>() };
		go.SetActive(true);
		Host.Step();
		return pause;
	}

	[Fact]
	public void MusicAndSoundOffAreSavedSilenceTheGameAndStayOffAfterRestart()
	{
		TestGame.NewDevice();
		AudioSource bgm, fx;
		BuildSoundManager(out bgm, out fx);
		LoadingScene.Build();
		Host.RunFor(1f);
		Assert.True(bgm.isPlaying);
		Assert.Equal(1f, bgm.volume);

		UIPuzzleGamePause pause = BuildPauseView();
		pause.MusicBtn();
		pause.SoundBtn();
		Host.RunFor(1f);
		Assert.False(bgm.isPlaying);
		GameSoundManager.Instance.Play(Resources.Load<AudioClip>("Sound/SFX/Open"));
		// No one-shot on the FX source means the effect was muted.
		Assert.Equal(0, fx.OneShotCount);

		TestGame.Restart();
		BuildSoundManager(out bgm, out fx);
		LoadingScene.Build();
		Host.RunFor(1f);
		// A volume event of 1 after the restart must not bring the music back, because the saved
		// off setting keeps it at volume 0.
		CitrusEventManager.instance.Raise(new MusicVolumeEvent(1f));
		Host.RunFor(1f);
		Assert.False(bgm.isPlaying);
		Assert.Equal(0f, bgm.volume);

		pause = BuildPauseView();
		// Index 1 of each pair is the off button, expected to be showing.
		Assert.True(pause.Musics[1].gameObject.activeSelf);
		Assert.True(pause.Sounds[1].gameObject.activeSelf);
	}

	[Fact]
	public void AnEffectWithinItsCooldownSoundsOnce()
	{
		TestGame.NewDevice();
		AudioSource bgm, fx;
		BuildSoundManager(out bgm, out fx);
		AudioClip clip = Resources.Load<AudioClip>("Sound/SFX/Open");

		GameSoundManager.Instance.Play(clip);
		// The second call within the cooldown adds no one-shot.
		GameSoundManager.Instance.Play(clip);
		Assert.Equal(1, fx.OneShotCount);

		// After 0.2 seconds the cooldown has passed and the same clip sounds again.
		Host.RunFor(0.2f);
		GameSoundManager.Instance.Play(clip);
		Assert.Equal(2, fx.OneShotCount);
	}
}
