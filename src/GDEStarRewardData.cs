using System.Collections.Generic;

namespace GameDataEditor
{
	/// <summary>
	/// One row of the "StarReward" table (star reward), read from the data file.
	/// </summary>
	public class GDEStarRewardData : IGDEData
	{
		public int Id;

		public GDEStarRewardData()
		{
		}

		public void LoadFromDict(string dataKey, Dictionary<string, object> dict)
		{
			dict.TryGetInt("Id", out Id);
		}
	}
}
