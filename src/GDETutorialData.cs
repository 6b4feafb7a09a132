using System.Collections.Generic;

namespace GameDataEditor
{
	/// <summary>
	/// One row of the "Tutorial" table (tutorial chapter), read from the data file.
	/// </summary>
	public class GDETutorialData : IGDEData
	{
		public int Id;
		public List<string> Text = new List<string>();
		public List<string> ExtraText = new List<string>();

		public GDETutorialData()
		{
		}

		public void LoadFromDict(string dataKey, Dictionary<string, object> dict)
		{
			dict.TryGetInt("Id", out Id);
			dict.TryGetStringList("Text", out Text);
			dict.TryGetStringList("ExtraText", out ExtraText);
		}
	}
}
