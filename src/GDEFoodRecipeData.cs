using System.Collections.Generic;

namespace GameDataEditor
{
	/// <summary>
	/// One row of the "FoodRecipe" table (kitchen recipe), read from the data file.
	/// </summary>
	public class GDEFoodRecipeData : IGDEData
	{
		public int Id;
		public int SourceId;
		public int SourceCount;
		public int TargetId;

		public GDEFoodRecipeData()
		{
		}

		public void LoadFromDict(string dataKey, Dictionary<string, object> dict)
		{
			dict.TryGetInt("Id", out Id);
			dict.TryGetInt("SourceId", out SourceId);
			dict.TryGetInt("SourceCount", out SourceCount);
			dict.TryGetInt("TargetId", out TargetId);
		}
	}
}
