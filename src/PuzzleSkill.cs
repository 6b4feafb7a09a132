using System.Collections.Generic;

/// <summary>
/// A pet or monster skill as it acts on the board: its id, how long its marks last, and the act
/// that plays it.
/// </summary>
public class PuzzleSkill
{
	/// <summary>
	/// Whatever casts a skill names its targets.
	/// </summary>
	public interface SkillCaster
	{
		List<PuzzleBlockInstance> GetTargets(GameDataSkillTarget target);
	}

	protected int mSkillId;
	protected int mStartTurn;
	protected int mRemainTurn = -1;

	public PuzzleSkill(int skillId, int remainTurn = -1)
	{
		mSkillId = skillId;
		mRemainTurn = remainTurn;
		var main = GameMain.Instance;
		mStartTurn = main != null && main.Level != null ? main.Level.PlayerRoundCounter : 0;
	}

	public int SkillId()
	{
		return mSkillId;
	}

	/// <summary>
	/// Turns the skill's marks last; -1 is endless.
	/// </summary>
	public int RemainTurn()
	{
		return mRemainTurn;
	}

	public int StartTurn()
	{
		return mStartTurn;
	}

	public GameDataSkill.SkillActData ActData()
	{
		GameDataSkill data = mSkillId > 0 ? GameSkillManager.Instance.LoadSkill(mSkillId) : null;
		return data != null ? data.ActData : new GameDataSkill.SkillActData(mSkillId, 1);
	}

	public PuzzleSkillAct StartAct()
	{
		return new PuzzleSkillAct(ActData());
	}
}
