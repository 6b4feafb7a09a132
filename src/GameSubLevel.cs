/*
 * Describes a sub-level's targets, limits and bonuses, and loads its grid and dropping set prefabs
 * using this object's name.
 */
using CitrusFramework;
using System;
using UnityEngine;

public class GameSubLevel : MonoBehaviourEx
{

	[Serializable]
	public class LevelTarget{
		public GameMain.TargetType Type = GameMain.TargetType.None;
		public int Count;
        public int Id;
	}

    [Serializable]
	public class LevelLimit{
		public GameMain.LimitType Type = GameMain.LimitType.None;
		public int Count;
	}

	[Serializable]
	public class LevelBonus{
		public GameMain.SubLevelBonusType Type = GameMain.SubLevelBonusType.None;
		public int Count;
	}

	public LevelTarget[] Targets;
	public LevelLimit[] Limits;
	public LevelBonus[] Bonus;

	public GameObject Level
	{
		get
        {
            // Loads on every access, from "Level/Grids/" followed by the object's name.
            return GameAssetManager.LoadPrefab("Level/Grids/" + name, false);
		}
	}
	
	public GameDroppingSet DroppingSet
	{
		get
		{
            var go = GameAssetManager.LoadPrefab("Level/DroppingSet/" + name, false);
			// Loads "Level/DroppingSet/" plus the name on every access and returns the
			// GameDroppingSet component of that prefab.
			return go.GetComponent<GameDroppingSet>();
		}
	}
}
