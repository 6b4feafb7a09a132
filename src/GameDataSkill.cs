using GameDataEditor;

/// <summary>
/// Read-only view over one pet skill.
/// </summary>
public class GameDataSkill : GDEDataWrapper<GDESkillData>
{
	/// <summary>
	/// What a skill act needs from the table (handed to the PuzzleSkillAct constructor).
	/// </summary>
	public class SkillActData
	{
		public int SkillId;
		public int Damage;

		public SkillActData(int skillId, int damage)
		{
			SkillId = skillId;
			Damage = damage;
		}
	}

	private SkillActData mActData;

	public GameDataSkill()
	{
	}

	public override int Id
	{
		get
		{
			return mGDEData.Id;
		}
	}

	/// <summary>
	/// I2 key of the skill's description.
	/// </summary>
	public string Desc
	{
		get
		{
			return mGDEData.Desc;
		}
	}

	public SkillActData ActData
	{
		get
		{
			if (mActData == null)
				mActData = new SkillActData(mGDEData.Id, mGDEData.Damage);
			return mActData;
		}
	}
}
