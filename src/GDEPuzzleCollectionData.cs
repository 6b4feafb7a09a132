using System.Collections.Generic;

namespace GameDataEditor
{
	/// <summary>
	/// One row of the "PuzzleCollection" table (puzzle collection), read from the data file.
	/// </summary>
	public class GDEPuzzleCollectionData : IGDEData
	{
		public int Id;

		public GDEPuzzleCollectionData()
		{
		}

		public void LoadFromDict(string dataKey, Dictionary<string, object> dict)
		{
			dict.TryGetInt("Id", out Id);
		}
	}
}
