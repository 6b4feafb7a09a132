using UnityEngine;
using System.Collections.Generic;
using GameDataEditor;

/// <summary>
/// Lazily created singleton for the tutorial table: one row per chapter, ids from 1.
/// </summary>
public class GameTutorialManager
{
	private static GameTutorialManager sSelf;
	protected static string SchemaTutorial = "Tutorial";

	public Dictionary<int, GameDataManager.IDataWrapper> TutorialDic;

	public static GameTutorialManager Instance
	{
		get
		{
			if (sSelf == null)
			{
				sSelf = new GameTutorialManager();
				sSelf.Init();
			}
			return sSelf;
		}
	}

	protected void Init()
	{
		GameDataManager.Instance.AddDataMap<GDETutorialData, GameDataTutorial>(SchemaTutorial);
		TutorialDic = GameDataManager.Instance.GetDataMap(SchemaTutorial);
	}

	/// <summary>
	/// True while a chapter is started and not finished: the player's tutorial state is -1 not
	/// started, 0 running, 1 done (UserStatusManager.TryToStartTutorial / TryToFinishTutorial).
	/// </summary>
	public bool RunTutorial
	{
		get
		{
			List<long> tutors = UserStatusManager.Instance.GetTutorials();
			for (int i = 0; i < tutors.Count; i++)
			{
				if (tutors[i] == 0)
					return true;
			}
			return false;
		}
	}

	/// <summary>
	/// Number of chapters; sizes the player's tutorial state list.
	/// </summary>
	public int GetChapterMax()
	{
		return TutorialDic.Count;
	}

	/// <summary>
	/// Chapter by 1-based id; null for an unknown one.
	/// </summary>
	public GameDataTutorial GetChapter(int chapter)
	{
		if (TutorialDic.ContainsKey(chapter))
			return TutorialDic[chapter] as GameDataTutorial;
		return null;
	}

	/// <summary>
	/// A step of a chapter; null when the chapter or step does not exist.
	/// </summary>
	public GameDataTutorial.TutorialStep GetStep(int chapter, int step)
	{
		GameDataTutorial data = GetChapter(chapter);
		if (data == null || step < 0 || step >= data.Steps.Count)
			return null;
		return data.Steps[step];
	}
}
