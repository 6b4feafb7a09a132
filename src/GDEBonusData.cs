using System.Collections.Generic;

namespace GameDataEditor
{
	/// <summary>
	/// One row of the "Bonus" table (login bonus day), read from the data file.
	/// </summary>
	public class GDEBonusData : IGDEData
	{
		public int id;
		public int type;
		public List<int> reward_content_id = new List<int>();
		public List<int> reward_num = new List<int>();

		public GDEBonusData()
		{
		}

		public void LoadFromDict(string dataKey, Dictionary<string, object> dict)
		{
			dict.TryGetInt("id", out id);
			dict.TryGetInt("type", out type);
			dict.TryGetIntList("reward_content_id", out reward_content_id);
			dict.TryGetIntList("reward_num", out reward_num);
		}
	}
}
