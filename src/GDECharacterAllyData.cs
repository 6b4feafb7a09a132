/*
 * Holds one character row from the game data file; LoadFromDict copies each entry of the row's
 * dictionary into the field of the same name, as whole numbers, text or lists of whole numbers.
 */
using System.Collections.Generic;

namespace GameDataEditor
{
	/// <summary>
	/// One row of the "CharacterAlly" table (character (pet)), read from the data file.
	/// </summary>
	public class GDECharacterAllyData : IGDEData
	{
		public int Id;
		public string Name = string.Empty;
		public string Info = string.Empty;
		public int Cost;
		public int CouponId;
		public List<int> SkillId = new List<int>();
		public List<int> PieceId = new List<int>();
		public List<int> CollectLevels = new List<int>();
		public int TutorialChapter;
		public string Warning = string.Empty;
		public int Promote;

		public GDECharacterAllyData()
		{
		}

		/// <summary>
		/// Out parameters must always be assigned, so for a missing key the TryGet helper's result
		/// replaces the field's initial empty string or list.
		/// </summary>
		public void LoadFromDict(string dataKey, Dictionary<string, object> dict)
		{
			dict.TryGetInt("Id", out Id);
			dict.TryGetString("Name", out Name);
			dict.TryGetString("Info", out Info);
			dict.TryGetInt("Cost", out Cost);
			dict.TryGetInt("CouponId", out CouponId);
			dict.TryGetIntList("SkillId", out SkillId);
			dict.TryGetIntList("PieceId", out PieceId);
			dict.TryGetIntList("CollectLevels", out CollectLevels);
			dict.TryGetInt("TutorialChapter", out TutorialChapter);
			dict.TryGetString("Warning", out Warning);
			dict.TryGetInt("Promote", out Promote);
		}
	}
}
