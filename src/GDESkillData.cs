using System.Collections.Generic;

namespace GameDataEditor
{
	/// <summary>
	/// One row of the "Skill" table (pet skill), read from the data file.
	/// </summary>
	public class GDESkillData : IGDEData
	{
		public int Id;
		public string Desc = string.Empty;
		public int Damage;

		public GDESkillData()
		{
		}

		public void LoadFromDict(string dataKey, Dictionary<string, object> dict)
		{
			dict.TryGetInt("Id", out Id);
			dict.TryGetString("Desc", out Desc);
			dict.TryGetInt("Damage", out Damage);
		}
	}
}
