/// <summary>
/// The pet (ally) or a monster on the scene: it charges MP from popped groups and, when full,
/// casts its skill through a PuzzleSkillAct the player aims.
/// </summary>
public class PuzzleMonster
{
	public const float MaxMP = 50f;

	protected float mMP;
	protected int mAllyId;
	protected float mLevelGain;
	protected PuzzleSkillAct mAct;

	public PuzzleMonster(int allyId, float levelGain)
	{
		mAllyId = allyId;
		mLevelGain = levelGain;
	}

	public float GetSkillChargeRate()
	{
		return mMP / MaxMP;
	}

	public bool CanCastSkill()
	{
		return mMP >= MaxMP;
	}

	/// <summary>
	/// MP from a popped group of count nodes.
	/// </summary>
	public void AddMPByPop(int count)
	{
		if (count <= 0)
			return;
		float gain = GameFormulaManager.GetResult(GameFormulaManager.FormulaName.AllyEnergy, count, 1f, mLevelGain);
		mMP = UnityEngine.Mathf.Min(MaxMP, mMP + gain);
	}

	public void ForceMaxMP()
	{
		mMP = MaxMP;
	}

	/// <summary>
	/// The player starts aiming the skill.
	/// </summary>
	public void CastSkill()
	{
		if (!CanCastSkill() || mAct != null)
			return;
		mAct = new PuzzleSkillActBeecketing(GetSkill().ActData());
		GameMain.Instance.StartPicking(mAct);
	}

	public void CancelSkill()
	{
		if (mAct == null)
			return;
		var act = mAct;
		mAct = null;
		if (GameMain.Instance.IsPicking())
			GameMain.Instance.EndPicking(act);
	}

	/// <summary>
	/// The skill has landed; the charge is spent.
	/// </summary>
	public void OnSkillUsed()
	{
		mAct = null;
		mMP = 0f;
	}

	public PuzzleSkill GetSkill()
	{
		int skillId = 0;
		var ally = GameSkillManager.Instance.LoadAlly(mAllyId);
		if (ally != null && ally.SkillId != null && ally.SkillId.Count > 0)
			skillId = ally.SkillId[0];
		return new PuzzleSkill(skillId);
	}
}
