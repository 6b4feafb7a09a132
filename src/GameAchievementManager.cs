using UnityEngine;
using System.Collections.Generic;
using GameDataEditor;

/// <summary>
/// Lazily created singleton for the achievement table; ids run 0..N-1, the index of the
/// player's achievement state.
/// </summary>
public class GameAchievementManager
{
	private static GameAchievementManager sSelf;
	protected static string SchemaAchievement = "Achievement";

	public Dictionary<int, GameDataManager.IDataWrapper> AchievementDic;

	public static GameAchievementManager Instance
	{
		get
		{
			if (sSelf == null)
			{
				sSelf = new GameAchievementManager();
				sSelf.Init();
			}
			return sSelf;
		}
	}

	protected void Init()
	{
		GameDataManager.Instance.AddDataMap<GDEAchievementData, GameDataAchievement>(SchemaAchievement);
		AchievementDic = GameDataManager.Instance.GetDataMap(SchemaAchievement);
	}
}
