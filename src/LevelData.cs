/*
 * Serializable layout of a puzzle level. The grid is a flat list of BlockData in row-major order,
 * so cell (x, y) is at y*Width + x, next to drop sets, targets and per-level settings.
 * ResizeBlocks keeps the list length at Width*Height and must run again after Width or Height
 * changes. GetBlock, GetGrid and SetBeltDir all rely on that indexing.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class LevelData : ScriptableObject
{
	/// <summary>
	/// Pairs a node's initial property with a weight, which defaults to 100.
	/// </summary>
	[Serializable]
	public class DropProp
	{
		public PuzzleNodeInstance.NodeInitProp Prop;
		public float ForceWeight = 100;

		public DropProp(PuzzleNodeInstance.NodeInitProp prop, float weight = 100)
		{
		    Prop = prop;
			ForceWeight = weight;
		}
	}

	[Serializable]
	public class LevelTarget
	{
		public GameMain.TargetType Type = GameMain.TargetType.None;
		public int Count = 0;
		public int Id = 0;
	}

	[Serializable]
	public class DropSet
	{
		public List<DropProp> Drops = new List<DropProp>();
		public int Id = 0;
	}

	/// <summary>
	/// Settings for one grid cell. A new cell starts invalid (InvalidBlock true) with no drop set
	/// (-1).
	/// </summary>
	[Serializable]
	public class BlockData
	{
		public PuzzleNodeInstance.NodeInitProp InitProp = new PuzzleNodeInstance.NodeInitProp();
		public bool InvalidBlock = true;
		public int HP = 0;
		public int DropSetId = -1;
		public bool CanPass = true;
		public bool Generating = false;
		public int Fence;
		public bool CanDropCollect = false;
		public bool DropOut = false;
		public Vector2 TelepotTo = Vector2.zero;
		public Vector2 TransTo = Vector2.zero;
		public PuzzleScene.PuzzleDir TransDir = PuzzleScene.PuzzleDir.None;
		public PuzzleScene.PuzzleDir TransEntryDir = PuzzleScene.PuzzleDir.None;
		public bool MoleHole = false;

		/// <summary>
		/// Restores the field initial values; Fence, which has no initializer, is set to 0 here.
		/// </summary>
		public void Reset()
		{
			InitProp = new PuzzleNodeInstance.NodeInitProp();
			InvalidBlock = true;
			HP = 0;
			DropSetId = -1;
			CanPass = true;
			Fence = 0;
			CanDropCollect = false;
			DropOut = false;
			TelepotTo = Vector2.zero;
			TransTo = Vector2.zero;

			TransDir = PuzzleScene.PuzzleDir.None;
			TransEntryDir = PuzzleScene.PuzzleDir.None;
			MoleHole = false;
			Generating = false;
		}
	}


	[Serializable]
	public class MainLevelData
	{
		public int id;
		public int worldId;
		public int star1 = 10000;
		public int star2 = 50000;
		public int star3 = 100000;
		public List<int> star1Reward = new List<int>();
        public List<int> star1Count = new List<int>();
        public List<int> star2Reward = new List<int>();
        public List<int> star2Count = new List<int>();
        public List<int> star3Reward = new List<int>();
        public List<int> star3Count = new List<int>();
		public int stamina = 6;
		public List<int> allyIds = new List<int>();
		public float mpGain = 1.5f;
		public List<int> repeatReward = new List<int>();
        public List<int> repeatCount = new List<int>();
		public int stepLimit = 20;
	}

	/// <summary>
	/// Row-major cell list; after ResizeBlocks it holds exactly Width*Height entries.
	/// </summary>
	public List<BlockData> PuzzleBlocks = new List<BlockData>();
	public MainLevelData MLevelData = new MainLevelData();
	public int Width = 11;
	public int Height = 11;
	public int LevelId = 1;
	public List<DropSet> DropSets = new List<DropSet>();
	public List<LevelTarget> Targets = new List<LevelTarget>();
	public Dictionary<int, int> Rewards = new Dictionary<int, int>();
	public int CollectDuration = 5;
	public int MaxMoleDuration = 4;
	public int MinMoleDuration;
	public int MoleNum = 2;
	public int Move = 99;
	public int HardLv = 0;
	public int FullMp = 0;
	public List<int> TempSkin = new List<int>();

	public LevelData()
	{
		// Sizes the list for the default 11x11 grid, giving 121 blocks.
		ResizeBlocks();
	}

	public BlockData GetBlock(Vector2 grid)
	{
		// Index is y*Width + x. For example, Width 11 and grid (3,2) give 2*11+3 = 25. The float
		// result is truncated to an int.
		return PuzzleBlocks[(int)(grid.y * Width + grid.x)];
	}

	public BlockData GetBlockInLevelData(int i, int j)
	{
		// Flips the row and shifts the column by one. With Width and Height 11, i=0 and j=0 give
		// (11-1-0)*11 + 1 = 111.
		return PuzzleBlocks[(Height-1-j) * Width+(i+1)];
	}

	public Vector2 GetGrid(BlockData block)
	{
		// Compares by reference. A block not in the list gives index -1, which yields (-1, 0)
		// because C# % and / truncate toward zero.
		int index = PuzzleBlocks.FindIndex((BlockData b) => b == block);

		return new Vector2(index % Width, index / Width);
	}

	public void SetBeltDir(BlockData src, BlockData target)
	{
		// Stores the target's grid coordinates in TransTo, not a direction vector.
		var dir = GetGrid(target);

		src.TransTo = dir;
	}

	public void ResizeBlocks()
	{
		// Grows by appending new blocks and shrinks by trimming the tail. Existing blocks keep
		// their list order, so a Width change moves them to different cells.
		int size = Width * Height;
		while (PuzzleBlocks.Count < size)
		{
			PuzzleBlocks.Add(new BlockData());
		}

		if (PuzzleBlocks.Count > size)
		{
			PuzzleBlocks.RemoveRange(size, PuzzleBlocks.Count - size);
		}

        // Marks the whole first row (indices 0 to Width-1) invalid.
        for(int i=0;i<Width;i++)
        {
            PuzzleBlocks[i].InvalidBlock = true;
        }

        // Marks the first and last cell of each row invalid. With Width 11 and j=1, these are
        // indices 11 and 21.
        for(int j=0;j<Height;j++)
        {
            PuzzleBlocks[j * Width].InvalidBlock = true;

            PuzzleBlocks[(j + 1) * Width - 1].InvalidBlock = true;
        }
	}

    public void SetMainLevelData(MainLevelData data)
	{
		// Keeps the passed object itself, so later edits to it change this level.
		MLevelData = data;
	}
}
