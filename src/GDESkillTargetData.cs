using System.Collections.Generic;

namespace GameDataEditor
{
	/// <summary>
	/// One row of the "SkillTarget" table (what a skill aims at), read from the data file.
	/// </summary>
	public class GDESkillTargetData : IGDEData
	{
		public int Id;

		public GDESkillTargetData()
		{
		}

		public void LoadFromDict(string dataKey, Dictionary<string, object> dict)
		{
			dict.TryGetInt("Id", out Id);
		}
	}
}
