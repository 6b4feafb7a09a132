/*
 * Stores one level's summary data per entry in GameLevelTags. AddTag builds a LevelTag and appends
 * it unless an entry with the same id and name already exists. Reset empties the list.
 */
using System.Collections.Generic;
using UnityEngine;
using System;


public class GameLevelData : ScriptableObject
{
	/// <summary>
	/// Marked serializable so Unity can store the tags inside the asset.
	/// </summary>
	[Serializable]
	public class LevelTag
	{
		public string LevelName = string.Empty;
		public int LevelId = -1;
		public int Move = 0;
		public int Star1 = 0;
        public int Star2 = 0;
        public int Star3 = 0;
		public List<int> Star1Reward = new List<int>();
        public List<int> Star1Count = new List<int>();
        public List<int> Star2Reward = new List<int>();
        public List<int> Star2Count = new List<int>();
        public List<int> Star3Reward = new List<int>();
        public List<int> Star3Count = new List<int>();
		public List<int> RepeatReward = new List<int>();
        public List<int> RepeatCount = new List<int>();
		public int HardLv = 0;
		public int FullMp = 0;
		public List<int> TempSkin = new List<int>();

		/// <summary>
		/// Each list argument is stored as a reference, not copied, so later changes the caller
		/// makes to those lists show up in the tag.
		/// </summary>
		public LevelTag(string name, int id,int move,int star1, int star2, int star3,List<int> star1Reward, List<int> star1Count, List<int> star2Reward, List<int> star2Count, List<int> star3Reward, List<int> star3Count,List<int> repeatReward, List<int> repeatCount,int hardLv,int fullMp,List<int> tempSkin)
		{
			LevelName = name;
			LevelId = id;
			Move = move;
			Star1 = star1;
            Star2 = star2;
            Star3 = star3;
			Star1Reward = star1Reward;
            Star2Reward = star2Reward;
            Star3Reward = star3Reward;
			RepeatReward = repeatReward;
            Star1Count = star1Count;
            Star2Count = star2Count;
            Star3Count = star3Count;
			RepeatCount = repeatCount;
			HardLv = hardLv;
			FullMp = fullMp;
			TempSkin = tempSkin;
		}
	}

    public List<LevelTag> GameLevelTags = new List<LevelTag>();

	public GameLevelData()
	{
	}

	/// <summary>
	/// Clears every tag; later AddTag calls start from an empty list.
	/// </summary>
	public void Reset()
	{
		GameLevelTags.Clear();
	}

    public void AddTag(int id, string name, int move, int star1, int star2, int star3, List<int> star1Reward, List<int> star1Count, List<int> star2Reward, List<int> star2Count, List<int> star3Reward, List<int> star3Count, List<int> repeatReward, List<int> repeatCount, int hardLv, int fullMp, List<int> tempSkin)
	{
        // A match needs both id and name, so the same id under a different name still adds a
        // second entry.
        var existTag = GameLevelTags.Find(k => k.LevelId == id && k.LevelName == name);

        // The call returns without a change: the existing tag keeps its values and the new ones
        // are dropped.
        if(existTag != null)
        {
            return;
        }

		GameLevelTags.Add(new LevelTag(name, id, move, star1, star2, star3, star1Reward, star1Count, star2Reward, star2Count, star3Reward, star3Count, repeatReward, repeatCount, hardLv, fullMp, tempSkin));
	}

	
}
