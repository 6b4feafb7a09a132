// Stand-in for I2 Localization (I2.Loc): a plain key -> text table read from Localization.json ({"<key>":"<text>"}) in
// assets/abbundlesource next to the binary; a missing key gives the key itself.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace I2.Loc
{
	public static class LocalizationManager
	{
		// Folder of Localization.json.
		static readonly string dataPath = Path.Combine(AppContext.BaseDirectory, "assets", "abbundlesource");
		static Dictionary<string, string> table;

		public static string CurrentLanguage { get; set; } = "English";

		internal static string Translate(string key)
		{
			if (table == null)
			{
				string file = Path.Combine(dataPath, "Localization.json");
				table = File.Exists(file)
					? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(file))
					: new Dictionary<string, string>();
			}
			string text;
			return key != null && table.TryGetValue(key, out text) ? text : key;
		}
	}

	public static class ScriptLocalization
	{
		public static string Get(string Term) { return LocalizationManager.Translate(Term); }
	}
}
