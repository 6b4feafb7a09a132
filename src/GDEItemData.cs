using System.Collections.Generic;

namespace GameDataEditor
{
	/// <summary>
	/// One row of the "Item" table (currencies, boosters, skins, pieces...), read from the data file.
	/// </summary>
	public class GDEItemData : IGDEData
	{
		public int Id;
		public int Type;
		public string Icon = string.Empty;
		public string Desc = string.Empty;
		public int Rarity;
		public int SellValue;
		public int Value;

		public GDEItemData()
		{
		}

		public void LoadFromDict(string dataKey, Dictionary<string, object> dict)
		{
			dict.TryGetInt("Id", out Id);
			dict.TryGetInt("Type", out Type);
			dict.TryGetString("Icon", out Icon);
			dict.TryGetString("Desc", out Desc);
			dict.TryGetInt("Rarity", out Rarity);
			dict.TryGetInt("SellValue", out SellValue);
			dict.TryGetInt("Value", out Value);
		}
	}
}
