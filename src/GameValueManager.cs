using UnityEngine;
using System.Collections.Generic;
using GameDataEditor;

/// <summary>
/// Lazily created singleton for the game's tuning values, read by id from the "Value" table.
/// </summary>
public class GameValueManager
{
	private static GameValueManager sSelf;
	protected static string SchemaValue = "Value";

	/// <summary>
	/// Value ids; each number is the id of a row of the table.
	/// </summary>
	public enum ValueID
	{
		None = 0,
		Stamina = 10,				// lives given to a new player
		StaminaLimit = 11,			// lives cap
		StaminaRecover = 12,		// minutes per recovery period
		StaminaRecoverNum = 13,		// lives recovered per period
		MagicRecover = 21,			// minutes per magic recovery period
		MagicRecoverNum = 22,		// magic recovered per period
		KitchenStorePlus = 31,		// kitchen store slots added per unlock
		KitchenStoreBase = 32,		// kitchen store slots at start
		LevelStaminaCost = 34,		// lives to start a level
		StaminaRefillPrice = 36,	// diamonds to refill the lives
		UnlimitedStaminaDuration = 37,	// minutes of unlimited lives from a pack
		SkinExchangeLimit = 40,		// skin coupons kept before duplicates turn into skin coins
		WinEarning = 50,			// "+N" shown on the win screen
		ObjectScore = 51,			// score of one collected target piece
		RatingReward = 56,			// diamonds for rating the game
		ShareStartLevel = 61,		// first level that offers the share prompt
		SharePeriod = 62,			// levels between two share prompts (not 0)
		AdLivesPerDay = 71,			// free lives from ads per day
		AdLivesIntervalMinutes = 72,	// minutes between two free-life ads
	}

	public const int LifeItemPrice_UnlimitedStaminaDurationMinutes = (int)ValueID.UnlimitedStaminaDuration;

	public Dictionary<int, GameDataManager.IDataWrapper> ValueDic;

	public static GameValueManager Instance
	{
		get
		{
			if (sSelf == null)
			{
				sSelf = new GameValueManager();
				sSelf.Init();
			}
			return sSelf;
		}
	}

	protected void Init()
	{
		GameDataManager.Instance.AddDataMap<GDEValueData, GameDataValue>(SchemaValue);
		ValueDic = GameDataManager.Instance.GetDataMap(SchemaValue);
	}

	/// <summary>
	/// An unknown id logs an error and gives a row whose Value is 0.
	/// </summary>
	public GameDataValue GetValue(int id)
	{
		if (ValueDic.ContainsKey(id))
			return ValueDic[id] as GameDataValue;
		Debug.LogError("error GetValue: " + id);
		GDEValueData data = new GDEValueData();
		data.Id = id;
		GameDataValue value = new GameDataValue();
		value.SetData(data);
		return value;
	}

	/// <summary>
	/// Score for one piece collected towards a level target; the same for every target type.
	/// </summary>
	public int ObjectScore(GameMain.TargetType type)
	{
		return GetValue((int)ValueID.ObjectScore).Value;
	}
}
