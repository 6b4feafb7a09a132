using System.Collections.Generic;

namespace GameDataEditor
{
	/// <summary>
	/// One row of the "Comic" table (comic), read from the data file.
	/// </summary>
	public class GDEComicData : IGDEData
	{
		public int Id;
		public int Level;
		public string Location = string.Empty;

		public GDEComicData()
		{
		}

		public void LoadFromDict(string dataKey, Dictionary<string, object> dict)
		{
			dict.TryGetInt("Id", out Id);
			dict.TryGetInt("Level", out Level);
			dict.TryGetString("Location", out Location);
		}
	}
}
