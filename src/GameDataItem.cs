/*
 * Forwards each property to the same-named field of the item row held by the GDEDataWrapper base,
 * without caching or conversion.
 */
using GameDataEditor;

/// <summary>
/// Read-only view over one row of the item table.
/// </summary>
public class GameDataItem : GDEDataWrapper<GDEItemData>
{
	public GameDataItem()
	{
	}

	public override int Id
	{
		get
		{
			return mGDEData.Id;
		}
	}

	/// <summary>
	/// Raw int; GameItem.Type gives its named values, such as 3 for Recipe.
	/// </summary>
	public int Type
	{
		get
		{
			return mGDEData.Type;
		}
	}

	public string Icon
	{
		get
		{
			return mGDEData.Icon;
		}
	}

	public string Desc
	{
		get
		{
			return mGDEData.Desc;
		}
	}

	public int Rarity
	{
		get
		{
			return mGDEData.Rarity;
		}
	}

	public int SellValue
	{
		get
		{
			return mGDEData.SellValue;
		}
	}

	public int Value
	{
		get
		{
			return mGDEData.Value;
		}
	}
}
