using System.Collections.Generic;

namespace GameDataEditor
{
	/// <summary>
	/// One row of the "ChallengeQuest" table (challenge quest), read from the data file.
	/// </summary>
	public class GDEChallengeQuestData : IGDEData
	{
		public int Id;

		public GDEChallengeQuestData()
		{
		}

		public void LoadFromDict(string dataKey, Dictionary<string, object> dict)
		{
			dict.TryGetInt("Id", out Id);
		}
	}
}
