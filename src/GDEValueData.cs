using System.Collections.Generic;

namespace GameDataEditor
{
	/// <summary>
	/// One row of the "Value" table (game value), read from the data file.
	/// </summary>
	public class GDEValueData : IGDEData
	{
		public int Id;
		public int Value;

		public GDEValueData()
		{
		}

		public void LoadFromDict(string dataKey, Dictionary<string, object> dict)
		{
			dict.TryGetInt("Id", out Id);
			dict.TryGetInt("Value", out Value);
		}
	}
}
