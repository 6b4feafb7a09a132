/*
 * Holds one row of the Treasures table; LoadFromDict copies each dictionary entry into the field
 * named like it, as whole numbers, text or whole-number lists.
 */
using System.Collections.Generic;

namespace GameDataEditor
{
	/// <summary>
	/// One row of the "Treasures" table (claw machine (lottery) reward), read from the data file.
	/// </summary>
	public class GDETreasuresData : IGDEData
	{
		public int Id;
		public string LottoryType = string.Empty;
		public int RewardType;
		public int RewardProb;
		public int RewardTypeProb;
		public List<int> RewardContent = new List<int>();
		public List<int> RewardNumber = new List<int>();
		public string RewardDesc = string.Empty;

		public GDETreasuresData()
		{
		}

		/// <summary>
		/// Out parameters are always assigned, so a missing key leaves whatever the TryGet helper
		/// returns, not the field's empty initial value.
		/// </summary>
		public void LoadFromDict(string dataKey, Dictionary<string, object> dict)
		{
			dict.TryGetInt("Id", out Id);
			dict.TryGetString("LottoryType", out LottoryType);
			dict.TryGetInt("RewardType", out RewardType);
			dict.TryGetInt("RewardProb", out RewardProb);
			dict.TryGetInt("RewardTypeProb", out RewardTypeProb);
			dict.TryGetIntList("RewardContent", out RewardContent);
			dict.TryGetIntList("RewardNumber", out RewardNumber);
			dict.TryGetString("RewardDesc", out RewardDesc);
		}
	}
}
