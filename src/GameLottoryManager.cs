/*
 * Draws lottery rewards in two weighted steps: first a reward type by the type weights, then a
 * reward inside that type by each record's weight. Init sorts each Treasures record into the Paid
 * or Free group by its LottoryType and one-based RewardType. It then reads each type's weight from
 * that type's first record, so both groups need records for all five types. The static
 * claw-machine helpers combine saved usage, configured limits, unbiased time and ad state to
 * decide whether a free draw is available.
 */
using UnityEngine;
using System.Collections.Generic;
using GameDataEditor;
using System;
using CitrusFramework;

public class GameLottoryGroup
{
    List<List<GameDataLottory>> DataList = new List<List<GameDataLottory>>();
    List<int> TypeProb = new List<int>();
    List<List<int>> DataProb = new List<List<int>>();

    /// <summary>
    /// Only count is used: it creates one empty reward list and one weight list per type.
    /// </summary>
    public void InitWithType(GameLottoryManager.LottoryType type,int count)
    {
        for (int i = 0; i < count; i++)
        {
            List<GameDataLottory> list = new List<GameDataLottory>();
            DataList.Add(list);
            List<int> group = new List<int>();
            DataProb.Add(group);
        }
    }

    public void UpdateData (GameDataLottory data)
    {
        // Type 1 goes to index 0; a RewardType of 0 or above the count throws
        // ArgumentOutOfRangeException.
        DataList[data.RewardType - 1].Add(data);
        DataProb[data.RewardType - 1].Add(data.RewardProb);
    }

    public void UpdateTypeProb(int count)
    {
        for (int i = 0; i < count; i++)
        {
            // Must run after every UpdateData call, because it reads the first record of each
            // type's list.
            TypeProb.Add(DataList[i][0].RewardTypeProb);
        }
    }

    public GameDataLottory StartLottory(bool bShowLog = true)
    {
        int typeIndex = GameUtility.GetRandomIndexFromList(TypeProb);
        if(bShowLog)
            GameDebug.Log("First Step ------ The ratio is " + ListToString(TypeProb) + " The random selected index is " + typeIndex);
        // The type index chosen above picks the reward list. Its weights line up with that list
        // because UpdateData adds each record and its weight together.
        var reward = GameUtility.RandomFromList<GameDataLottory>(DataList[typeIndex], DataProb[typeIndex]);
        if(bShowLog)
            GameDebug.Log("Second Step ------ The ratio is " + ListToString(DataProb[typeIndex]) + " The random selected reward is " + reward.RewardDesc);
        return reward;
    }

    private string ListToString(List<int> list)
    {
        var total = " ";
        for (int i = 0; i < list.Count; i++)
        {
            total += list[i].ToString() + " ";
        }
        return total;
    }

}

public class GameLottoryManager {
	private static GameLottoryManager sSelf;
	private static string SchemaLottory = "Treasures";

	public enum LottoryType
	{
		Free = 0,
		Paid,
	}
    private const int TypeCount = 5;

    private Dictionary<string, GameLottoryGroup> LottoryGroupDic = new Dictionary<string, GameLottoryGroup>();

    public Dictionary<int, GameDataManager.IDataWrapper> LottoryDic;

	public GameLottoryManager(){
	}

	public static GameLottoryManager Instance
	{
		get
		{
			if(sSelf==null)
			{
				sSelf = new GameLottoryManager();
				sSelf.Init();
			}
			return sSelf;
		}
	}
	
	private void Init()
	{
        GameDataManager.Instance.AddDataMap<GDETreasuresData,GameDataLottory>(SchemaLottory);
        LottoryDic = GameDataManager.Instance.GetDataMap(SchemaLottory);

        GameLottoryGroup paidGroup = new GameLottoryGroup();
        paidGroup.InitWithType(LottoryType.Paid, TypeCount);
        GameLottoryGroup freeGroup = new GameLottoryGroup();
        freeGroup.InitWithType(LottoryType.Free, TypeCount);
        LottoryGroupDic.Add(LottoryType.Paid.ToString(), paidGroup);
        LottoryGroupDic.Add(LottoryType.Free.ToString(), freeGroup);

        foreach (var item in LottoryDic)
        {
            var data = item.Value as GameDataLottory;
            GameLottoryGroup group = LottoryGroupDic[data.LottoryType.ToString()];
            group.UpdateData(data);
        }
        paidGroup.UpdateTypeProb(TypeCount);
        freeGroup.UpdateTypeProb(TypeCount);

    }

	public GameDataLottory StartLottory(LottoryType type,bool bShowLog = true)
    {
        if (bShowLog)
            GameDebug.Log("The Lottory Type is " + type.ToString());

        if (LottoryGroupDic.ContainsKey(type.ToString()))
            return LottoryGroupDic[type.ToString()].StartLottory(bShowLog);
        return null;
    }

	public static DateTime NextClawMachineSeconds()
	{
		Int64 startTicks = UserStatusManager.Instance.GetClawMachineTicks();

        // StartTime
        var nextTime = new DateTime();
        // Adding the stored ticks to a default DateTime rebuilds the start time, and the
        // ClawMachine value in minutes sets when the next free draw opens.
        nextTime = nextTime.AddTicks(startTicks);

        nextTime = nextTime.AddMinutes (GameValueManager.Instance.GetValue ((int)GameValueEnum.ClawMachine).Value);
		return nextTime;
	}

	public static int ClawMachineLeft()
	{
		// The configured maximum minus the free draws already used; zero or less means none are
		// left.
		return GameValueManager.Instance.GetValue ((int)GameValueEnum.ClawMachineMaxCount).Value- UserStatusManager.Instance.GetFreeClawCount();
	}

	public static bool HaveFreeClawChance()
	{
		if (ClawMachineLeft() <= 0)
			return false;

		// A next-draw time later than now means the cooldown is still running.
		if (NextClawMachineSeconds().CompareTo(UnbiasedTime.Instance.Now()) > 0)
			return false;

		if (!AdsUtility.Instance.HaveRewarded())
			return false;

		return true;
	}

}
