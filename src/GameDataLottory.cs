/*
 * Forwards each property to the same-named field of the GDETreasuresData row held by the
 * GDEDataWrapper base, with no caching or conversion.
 */
using System.Collections.Generic;
using GameDataEditor;

/// <summary>
/// Read-only view over one claw machine (lottery) reward; LottoryType is "Paid" or "Free".
/// </summary>
public class GameDataLottory : GDEDataWrapper<GDETreasuresData>
{
	public GameDataLottory()
	{
	}

	public override int Id
	{
		get
		{
			return mGDEData.Id;
		}
	}

	public string LottoryType
	{
		get
		{
			return mGDEData.LottoryType;
		}
	}

	public int RewardType
	{
		get
		{
			return mGDEData.RewardType;
		}
	}

	public int RewardProb
	{
		get
		{
			return mGDEData.RewardProb;
		}
	}

	public int RewardTypeProb
	{
		get
		{
			return mGDEData.RewardTypeProb;
		}
	}

	/// <summary>
	/// RewardContent and RewardNumber are separate lists taken as they stand; this view neither
	/// pairs them nor checks their lengths.
	/// </summary>
	public List<int> RewardContent
	{
		get
		{
			return mGDEData.RewardContent;
		}
	}

	public List<int> RewardNumber
	{
		get
		{
			return mGDEData.RewardNumber;
		}
	}

	public string RewardDesc
	{
		get
		{
			return mGDEData.RewardDesc;
		}
	}
}
