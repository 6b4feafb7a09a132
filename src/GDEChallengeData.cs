using System.Collections.Generic;

namespace GameDataEditor
{
	/// <summary>
	/// One row of the "Challenge" table (challenge type), read from the data file.
	/// </summary>
	public class GDEChallengeData : IGDEData
	{
		public int Id;
		public string Name = string.Empty;
		public int Limit;
		public int Promote;
		public List<int> PetId = new List<int>();
		public int Unlock;

		public GDEChallengeData()
		{
		}

		public void LoadFromDict(string dataKey, Dictionary<string, object> dict)
		{
			dict.TryGetInt("Id", out Id);
			dict.TryGetString("Name", out Name);
			dict.TryGetInt("Limit", out Limit);
			dict.TryGetInt("Promote", out Promote);
			dict.TryGetIntList("PetId", out PetId);
			dict.TryGetInt("Unlock", out Unlock);
		}
	}
}
