/*
 * Every property forwards to the same-named field of the character row held by the GDEDataWrapper
 * base; nothing is cached, checked or converted, so callers see the row's values as loaded.
 */
using System.Collections.Generic;
using GameDataEditor;

/// <summary>
/// Read-only view over one character (pet); Name is an I2 key, Info the prefab name.
/// </summary>
public class GameDataCharacterAlly : GDEDataWrapper<GDECharacterAllyData>
{
	public GameDataCharacterAlly()
	{
	}

	/// <summary>
	/// Overrides the base Id with the row's own Id field.
	/// </summary>
	public override int Id
	{
		get
		{
			return mGDEData.Id;
		}
	}

	public string Name
	{
		get
		{
			return mGDEData.Name;
		}
	}

	public string Info
	{
		get
		{
			return mGDEData.Info;
		}
	}

	public int Cost
	{
		get
		{
			return mGDEData.Cost;
		}
	}

	public int CouponId
	{
		get
		{
			return mGDEData.CouponId;
		}
	}

	/// <summary>
	/// This getter makes no copy of the list it passes on.
	/// </summary>
	public List<int> SkillId
	{
		get
		{
			return mGDEData.SkillId;
		}
	}

	public List<int> PieceId
	{
		get
		{
			return mGDEData.PieceId;
		}
	}

	public List<int> CollectLevels
	{
		get
		{
			return mGDEData.CollectLevels;
		}
	}

	public int TutorialChapter
	{
		get
		{
			return mGDEData.TutorialChapter;
		}
	}

	public string Warning
	{
		get
		{
			return mGDEData.Warning;
		}
	}

	public int Promote
	{
		get
		{
			return mGDEData.Promote;
		}
	}
}
