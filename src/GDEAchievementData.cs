using System.Collections.Generic;

namespace GameDataEditor
{
	/// <summary>
	/// One row of the "Achievement" table (achievement), read from the data file.
	/// </summary>
	public class GDEAchievementData : IGDEData
	{
		public int Id;
		public int Type;

		public GDEAchievementData()
		{
		}

		public void LoadFromDict(string dataKey, Dictionary<string, object> dict)
		{
			dict.TryGetInt("Id", out Id);
			dict.TryGetInt("Type", out Type);
		}
	}
}
