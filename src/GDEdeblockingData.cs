using System.Collections.Generic;

namespace GameDataEditor
{
	/// <summary>
	/// One row of the "deblocking" table (world unlock), read from the data file.
	/// </summary>
	public class GDEdeblockingData : IGDEData
	{
		public int Id;

		public GDEdeblockingData()
		{
		}

		public void LoadFromDict(string dataKey, Dictionary<string, object> dict)
		{
			dict.TryGetInt("Id", out Id);
		}
	}
}
