using UnityEngine;
using System.Collections.Generic;
using CitrusFramework;

/// <summary>
/// Runs the tutorial chapters (GameTutorialManager) in both scenes: a chapter starts at its
/// trigger, shows its text steps in the tutorial box over the mask, and is recorded done in the
/// player's tutorial state (-1 not started, 0 running, 1 done).
/// </summary>
public class GameTutorialMain : MonoBehaviour
{
	/// <summary>
	/// Codes passed to CheckIsTutorialBtn.
	/// </summary>
	public static class ButtonFunctionType
	{
		public const int MASK = -1;
		public const int NEXT = 1;
		public const int SKILLSELECT_2 = 2;
	}

	/// <summary>
	/// Priority biases for hilited objects (UnityScene.HiliteObject).
	/// </summary>
	public static class SortingLayer
	{
		public const int TOP = 100;
	}

	public const int TriggerEnterLevel = 0;
	public const int TriggerBooster = 1;
	public const int TriggerFinishLevel = 2;

	/// <summary>
	/// When a chapter starts, which extra button code moves its steps on (mask taps and the next
	/// button always do), and what it waits for after its last step.
	/// </summary>
	[System.Serializable]
	public class ChapterTrigger
	{
		public int Chapter;
		public int Level;
		public int When = TriggerEnterLevel;
		public int Button = ButtonFunctionType.NEXT;
		public int DelayStage = TutorialStage.TutorialText;
	}

	public UITutorialBox Box;
	public UITutorialMask Mask;
	//! Empty: chapter N starts on entering level N
	public List<ChapterTrigger> Triggers = new List<ChapterTrigger>();

	private ChapterTrigger mCurrent;
	private int mStep;
	private bool mTextDone;
	private bool mTypeStarted;
	private bool mWaiting;

	private static GameTutorialMain mSelf;
	public static GameTutorialMain Instance
	{
		get
		{
			if (mSelf == null)
			{
				mSelf = GameObject.FindObjectOfType<GameTutorialMain>();
			}
			return mSelf;
		}
	}

	void Awake()
	{
		mSelf = this;

		// The player's state holds one entry per chapter.
		List<long> tutors = UserStatusManager.Instance.GetTutorials();
		int chapters = GameTutorialManager.Instance.GetChapterMax();
		if (tutors.Count < chapters)
		{
			while (tutors.Count < chapters)
				tutors.Add(-1);
			UserStatusManager.Instance.SaveData();
		}

		if (Triggers.Count == 0)
		{
			foreach (int chapter in GameTutorialManager.Instance.TutorialDic.Keys)
			{
				ChapterTrigger t = new ChapterTrigger();
				t.Chapter = chapter;
				t.Level = chapter;
				Triggers.Add(t);
			}
		}
	}

	void OnEnable()
	{
		CitrusEventManager.instance.AddListener<TutorialTextEndEvent>(OnTutorialTextEndEvent, false);
	}

	void OnDisable()
	{
		CitrusEventManager.instance.RemoveListener<TutorialTextEndEvent>(OnTutorialTextEndEvent);
	}

	/// <summary>
	/// Returns true when a chapter starts on entering the level.
	/// </summary>
	public bool CheckTutorialToggleEnterLevel(int level)
	{
		return TryStart(level, TriggerEnterLevel);
	}

	public void CheckTutorialBooster(int level)
	{
		TryStart(level, TriggerBooster);
	}

	public void CheckTutorialToggleFinishLevel(int level)
	{
		TryStart(level, TriggerFinishLevel);
	}

	/// <summary>
	/// A tap while the text types skips to its end; after that the mask, the next button or the
	/// chapter's own button moves to the next step.
	/// </summary>
	public void CheckIsTutorialBtn(int code)
	{
		if (mCurrent == null || mWaiting)
			return;

		if (!mTextDone)
		{
			CitrusEventManager.instance.Raise(new TutorialSkipEvent());
			return;
		}

		if (code != ButtonFunctionType.MASK && code != ButtonFunctionType.NEXT && code != mCurrent.Button)
			return;

		mStep++;
		if (mStep < GameTutorialManager.Instance.GetChapter(mCurrent.Chapter).Steps.Count)
		{
			ShowStep();
		}
		else if (mCurrent.DelayStage == TutorialStage.TutorialText || mCurrent.DelayStage == TutorialStage.None)
		{
			FinishChapter();
		}
		else
		{
			// The chapter stays running, with the box hidden, until its stage comes.
			mWaiting = true;
			HideAllComponents();
		}
	}

	/// <summary>
	/// True while the running chapter waits for this stage.
	/// </summary>
	public bool CheckDelayMatch(int stage)
	{
		return mCurrent != null && mWaiting && mCurrent.DelayStage == stage;
	}

	/// <summary>
	/// The stage has come: a chapter waiting for it is finished.
	/// </summary>
	public void CheckIsDeleyDone(int stage)
	{
		if (CheckDelayMatch(stage))
			FinishChapter();
	}

	/// <summary>
	/// Starts typing the shown step's text, once per step (the box also calls it when its show
	/// animation ends).
	/// </summary>
	public void StartType()
	{
		if (mTypeStarted)
			return;
		mTypeStarted = true;
		if (mCurrent == null || Box == null)
		{
			mTextDone = true;
			return;
		}
		TypeEffect type = Box.normalText != null ? Box.normalText.GetComponent<TypeEffect>() : null;
		if (type == null)
		{
			mTextDone = true;
			return;
		}
		mTextDone = false;
		type.StartType();
	}

	public void HideAllComponents()
	{
		RemoveAllOveride();
		if (Box != null)
		{
			Box.ShowBox(false);
			Box.gameObject.SetActive(false);
		}
		if (Mask != null)
		{
			Mask.HideShield();
			Mask.gameObject.SetActive(false);
		}
	}

	public void RemoveAllOveride()
	{
		UnityScene scene = UnityScene.GetCurrentScene();
		if (scene != null)
			scene.RemoveAllHilite();
	}

	bool TryStart(int level, int when)
	{
		if (mCurrent != null)
			return false;

		List<long> tutors = UserStatusManager.Instance.GetTutorials();
		foreach (ChapterTrigger t in Triggers)
		{
			int index = t.Chapter - 1;
			if (t.When != when || t.Level != level || index < 0 || index >= tutors.Count || tutors[index] == 1)
				continue;
			GameDataTutorial chapter = GameTutorialManager.Instance.GetChapter(t.Chapter);
			if (chapter == null || chapter.Steps.Count == 0)
				continue;

			// A chapter left running by a quit starts again from its first step.
			UserStatusManager.Instance.TryToStartTutorial(index);
			mCurrent = t;
			mStep = 0;
			mWaiting = false;
			ShowStep();
			return true;
		}
		return false;
	}

	void ShowStep()
	{
		GameDataTutorial.TutorialStep step = GameTutorialManager.Instance.GetStep(mCurrent.Chapter, mStep);
		mTextDone = false;
		mTypeStarted = false;

		if (Mask != null)
		{
			Mask.gameObject.SetActive(true);
			Mask.ShowShield();
			if (Mask.anim != null)
				Mask.ShowMask(true);
		}
		if (Box != null)
		{
			Box.gameObject.SetActive(true);
			// Mode 2 has room for the extra text.
			Box.SetMode(string.IsNullOrEmpty(step.ExtraText) ? 1 : 2);
			Box.UpdateText(step);
			Box.ShowBox(true);
		}
		CitrusEventManager.instance.Raise(new TutorialShowEvent());
		StartType();
	}

	void FinishChapter()
	{
		UserStatusManager.Instance.TryToFinishTutorial(mCurrent.Chapter - 1);
		mCurrent = null;
		mWaiting = false;
		mStep = 0;
		HideAllComponents();
	}

	void OnTutorialTextEndEvent(TutorialTextEndEvent e)
	{
		mTextDone = true;
	}
}
