/*
 * Converts a flat level number into worlds and planets using two fixed tables, whose running
 * totals Init builds before anything reads them. It also registers the deblocking schema and keeps
 * per-game flags. It also holds a toggled list of items picked before a level, and empties that
 * list on each GameStartEvent through the listener that Init adds.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using GameDataEditor;
using CitrusFramework;

public class GameLevelManager
{
	private static GameLevelManager sSelf = null;
	protected static string SchemaLevel = "MainLevel";
	protected static string SchemaDeblocking = "deblocking";
	protected static string SchemaStarReward = "StarReward";

	public bool GoToNextLevel= false;
	public bool ShowPopup = false;
	public bool ShowMapReward = false;
    public bool ForcePopup = false;
    public bool FreeSkin = false;
    public bool HaveUseSkin = false;
	[HideInInspector]
	public string PetPrefeb = null;
	/// <summary>
	/// Whether the pet has been boosted
	/// </summary>
	[HideInInspector]
	public bool bBoosted = false;

	/// <summary>
	/// reset the game data after each game session
	/// </summary>
	public void OnGameReset(GameMain.GameStartEvent e) {
		mGoLevelItems.Clear ();
	}

	public LevelData LoadLevel(int id)
	{
        return Singleton<GameAssetManager>.Instance.LoadAsset<LevelData>("assets/abbundlesource/PuzzleLevel/Level" + id.ToString(), false);
    }
    
    public static GameLevelManager Instance
	{
		get
		{
			if(sSelf==null)
			{
				sSelf = new GameLevelManager();
				sSelf.Init();
			}
			return sSelf;
		}
	}
    
    protected Dictionary<int, GameDataManager.IDataWrapper> Deblockings;
    
    private static int[] LevelCountPerWorld = new int[]{ 5 , 15 ,10 ,10 ,20, 20, 20, 20, 20, 20};
    /// <summary>
    /// Worlds per planet. The entries must sum to the ten worlds of LevelCountPerWorld, because
    /// GenerateAccumulatedData indexes the world totals with the planet totals.
    /// </summary>
    private static int[] WorldPerPlanet = new int[]{ 1 , 3, 2, 2, 2 };
    private List<int> AccumulatedLevelForWorld = new List<int>();
    private List<int> AccumulatedWorldForPlanet = new List<int>();
    private List<int> AccumulatedLevelForPlanet = new List<int>();

    protected void Init()
	{
        GenerateAccumulatedData();
        
        GameDataManager.Instance.AddDataMap<GDEdeblockingData, GameDataDeblocking>(SchemaDeblocking);
        Deblockings = GameDataManager.Instance.GetDataMap(SchemaDeblocking);
		CitrusEventManager.instance.AddListener<GameMain.GameStartEvent> (OnGameReset, false);
	}

	public GameDataDeblocking GetDeblockingData(int id)
    {
        return Deblockings[id] as GameDataDeblocking;
    }

    public GameDataStarReward GetStarRewardData(int id)
    {
        return null;
    }

	#region on Go Level Items
	List<int> mGoLevelItems = new List<int>();
	/// <summary>
	/// Acts as a toggle: picking a selected item again removes it, so the list never holds
	/// duplicates.
	/// </summary>
	public void SetGoLevelItem(int itemId) {
		if (!mGoLevelItems.Contains (itemId)) {
			mGoLevelItems.Add(itemId);
		} else {
			mGoLevelItems.Remove (itemId);
		}
	}

	public List<int> GoLevelItems {
		get {
			// The live list is returned, so changes made by callers alter the selection.
			return mGoLevelItems;
		}
	}
	#endregion

    #region new level relative
    /// <summary>
    /// Example: the world totals per planet become 1, 4, 6, 8, 10, and the level totals per world
    /// become 5, 20, 30, 40, 60 ... 160. Each planet's level total is read at its last world,
    /// giving 5, 40, 80, 120, 160.
    /// </summary>
    private void GenerateAccumulatedData()
    {
        AccumulatedLevelForWorld.Clear();
        AccumulatedWorldForPlanet.Clear();
        AccumulatedLevelForPlanet.Clear();
        
        int total = 0;
        for (int i = 0; i < WorldPerPlanet.Length; i++)
        {
            total += WorldPerPlanet[i];
            AccumulatedWorldForPlanet.Add(total);
        }

        total = 0;
        for(int i = 0; i < LevelCountPerWorld.Length; i++){
            total += LevelCountPerWorld[i];
            AccumulatedLevelForWorld.Add(total);
        }

        for(int i = 0; i < AccumulatedWorldForPlanet.Count;i++){
            var levelNum = AccumulatedLevelForWorld[AccumulatedWorldForPlanet[i]-1];
            AccumulatedLevelForPlanet.Add(levelNum);
        }
    }

    public int GetLevelCountOnWorld(int world)
    {
        return LevelCountPerWorld[world];
    }

    public int GetWorldCountOnPlanet(int planet)
    {
        return WorldPerPlanet[planet];
    }
    
    public int GetPlanetCount()
    {
        return WorldPerPlanet.Length;
    }

    public int GetWorldCount()
    {
		return LevelCountPerWorld.Length;
    }

    public int GetLevelCount()
    {
        return AccumulatedLevelForWorld[AccumulatedLevelForWorld.Count - 1];
    }

    public int GetTutorLevelCount()
    {
        return AccumulatedLevelForPlanet[0];
    }

    public int MaxLevelNumOnPlanet(int planet)
    {
        return AccumulatedLevelForPlanet[planet];
    }

    public int MaxWorldOnPlanet(int planet)
    {
        if (planet < 0)
            return 0;
        return AccumulatedWorldForPlanet[planet];
    }

    public int MaxLevelOnWorld(int world)
    {
		return AccumulatedLevelForWorld [world];
    }

    /// <summary>
    /// Walks the planets from the last one down. Level 40 is below 80 but reaches 40, so it returns
    /// 2; levels 0 to 4 return 0, and levels at or past 160 are clamped to 159.
    /// </summary>
    public int ChangeLevelToPlanet(int level)
    {
        if (level >= GetLevelCount())
        {
            level = GetLevelCount() - 1;
        }
        var planetCount = GetPlanetCount();
        for (int i = planetCount - 1; i >= 0; i--)
        {
            if (level >= MaxLevelNumOnPlanet(i))
                return i + 1;
        }
        return 0;
    }

    /// <summary>
    /// Subtracts world sizes until the remainder goes negative. Level 20 leaves 0 after worlds 0
    /// and 1, then -10, so it is in world 2; levels past 159 give world 9.
    /// </summary>
    public int ChangeLevelToWorld(int level)
    {
        for (int i = 0; i < LevelCountPerWorld.Length; i++)
        {
            level -= LevelCountPerWorld[i];
            if (level < 0)
                return i;
        }
        return LevelCountPerWorld.Length - 1;
    }

    /// <summary>
    /// Uses the same walk but adds the last size back. Level 22 is index 2 in world 2, and levels
    /// past the end give 19.
    /// </summary>
    public int ChangeLevelToSubLevel(int level)
    {
        for (int i = 0; i < LevelCountPerWorld.Length; i++)
        {
            level -= LevelCountPerWorld[i];
            if (level < 0)
            {
                level += LevelCountPerWorld[i];
                return level;
            }
        }
        return LevelCountPerWorld[LevelCountPerWorld.Length - 1] - 1;
    }

    /// <summary>
    /// Example: world 3 minus 1 leaves 2, and minus 3 is negative, so the planet is 1; worlds past
    /// 9 give planet 4.
    /// </summary>
    public int ChangeWorldToPlanet(int world)
    {
        for (int i = 0; i < WorldPerPlanet.Length; i++)
        {
            world -= WorldPerPlanet[i];
            if (world < 0)
                return i;
        }
        return WorldPerPlanet.Length - 1;
    }

    /// <summary>
    /// True only for 5, 40, 80, 120 and 160, which are the planets' level totals.
    /// </summary>
    public bool LevelIsTheEndOfPlanet(int level)
    {
        for (int i = 0; i < GetPlanetCount(); i++)
        {
            if (level == MaxLevelNumOnPlanet(i))
                return true;
        }
        return false;
    }

	public bool LevelIsTheEndOfWorld(int level)
	{
		int total = 0;
		for (int i = 0; i < LevelCountPerWorld.Length; i++) 
		{
			total += LevelCountPerWorld [i];
			if (level == total)
				return true;
		}
		return false;
	}

    /// <summary>
    /// Only the totals of the first four planets (1, 4, 6 and 8) count, so world 0 never matches.
    /// </summary>
    public bool WorldIsTheStartOfPlanet(int world)
    {
        var total = 0;
        for (int i = 0; i < WorldPerPlanet.Length-1; i++)
        {
            total += WorldPerPlanet[i];
            if (world == total)
                return true;
        }
        return false;
    }
    public bool IsInTutorPlanet()
    {
        int _currentLevel = UserStatusManager.Instance.GetClearedLevel();
        return _currentLevel < GetTutorLevelCount();
    }
    #endregion

    #region new_unlock

    /// <summary>
    /// Sums the planet world counts starting from planet 1, skipping planet 0, until the sum
    /// reaches current + 2, then subtracts 2. Current 0 gives 1, and current 2 gives 3 (sums 3,
    /// then 5). If no sum is large enough, it asserts and returns 4.
    /// </summary>
    public int NextUnlockWorld(int current)
    {
        int target = current + 2;
        int pre = 0;
        for (int i = 1; i < WorldPerPlanet.Length; i++)
        {
            pre += WorldPerPlanet[i];
            if (pre >= target)
                return pre - 2;
        }
        GameDebug.Assert(false, "World count is out of index");
        return 4;
    }

    /// <summary>
    /// Example: level 40 ends a planet, ChangeLevelToPlanet gives 2 and MaxWorldOnPlanet(2) is 6,
    /// so an unlockWorld of 3 is kept. Any other value saves level 40 as the last visited level and
    /// returns world 4 minus 3, which is 1. Levels that do not end a planet give their world minus
    /// 2.
    /// </summary>
    public int ResetUnlockWorld(int currentLevel, int unlockWorld)
    {
		int currentWorld = ChangeLevelToWorld(currentLevel);
        if (LevelIsTheEndOfPlanet(currentLevel))
        {
            var planet = ChangeLevelToPlanet(currentLevel);
            var worldcount = MaxWorldOnPlanet(planet);
            if (worldcount - 3 == unlockWorld)
                return unlockWorld;
            else
            {
                GameDebug.Log("currentWorld is " + currentWorld);
                UserStatusManager.Instance.SetLastVisitedLevel(currentLevel);
                return currentWorld - 3;
            }
        }
        return currentWorld - 2;
    }

    #endregion
}
