using System.Collections.Generic;

namespace GameDataEditor
{
	/// <summary>
	/// One row of the "Notice" table (system notice), read from the data file.
	/// </summary>
	public class GDENoticeData : IGDEData
	{
		public int Id;
		public string Name = string.Empty;
		public string Desc = string.Empty;

		public GDENoticeData()
		{
		}

		public void LoadFromDict(string dataKey, Dictionary<string, object> dict)
		{
			dict.TryGetInt("Id", out Id);
			dict.TryGetString("Name", out Name);
			dict.TryGetString("Desc", out Desc);
		}
	}
}
