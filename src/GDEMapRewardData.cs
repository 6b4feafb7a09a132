using System.Collections.Generic;

namespace GameDataEditor
{
	/// <summary>
	/// One row of the "MapReward" table (map reward, keyed by level), read from the data file.
	/// </summary>
	public class GDEMapRewardData : IGDEData
	{
		public int Id;
		public List<int> Content = new List<int>();
		public List<int> Count = new List<int>();
		public string Desc = string.Empty;

		public GDEMapRewardData()
		{
		}

		public void LoadFromDict(string dataKey, Dictionary<string, object> dict)
		{
			dict.TryGetInt("Id", out Id);
			dict.TryGetIntList("Content", out Content);
			dict.TryGetIntList("Count", out Count);
			dict.TryGetString("Desc", out Desc);
		}
	}
}
