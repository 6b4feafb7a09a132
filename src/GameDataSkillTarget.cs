using GameDataEditor;

/// <summary>
/// Read-only view over what a skill aims at (a parameter of PuzzleSkill.SkillCaster.GetTargets).
/// </summary>
public class GameDataSkillTarget : GDEDataWrapper<GDESkillTargetData>
{
	public GameDataSkillTarget()
	{
	}

	public override int Id
	{
		get
		{
			return mGDEData.Id;
		}
	}
}
