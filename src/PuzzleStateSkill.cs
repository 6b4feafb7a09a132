/*
 * State bound to a PuzzleSkill, whose lifetime is counted in turns from the skill's start and
 * remaining turns. Each OnNewTurn raises the counter, then calls Die on the owner once IsDead
 * holds.
 */
using System.Collections.Generic;

public class PuzzleStateSkill : PuzzleState, PuzzleSkill.SkillCaster
{
	protected PuzzleSkill mSkill;

    public PuzzleStateSkill(PuzzleNodeInstance node,PuzzleNodeInstance.NodeState state,int life,PuzzleSkill skill):base(node,state,life)
    {
		mSkill = skill;
    }

	public List<PuzzleBlockInstance> GetTargets(GameDataSkillTarget target)
	{
		// The target argument is not used; the result holds the owner's block, or is empty when
		// there is no owner.
		List<PuzzleBlockInstance> list = new List<PuzzleBlockInstance>();
		if (Owner != null)
		{
			list.Add(Owner.StayingBlock);
		}
		return list;
	}

	public override void OnNodePopped()
	{
		base.OnNodePopped();
	}

	public virtual int Remaining()
	{
		// For example, RemainTurn 3, StartTurn 1 and counter 2 give 3+1-2 = 2. A RemainTurn of -1
		// means no limit and returns 9999.
		return mSkill.RemainTurn() != -1 ? mSkill.RemainTurn() + mSkill.StartTurn() - mCounter : 9999;
	}

	public override void OnNewTurn()
	{
		base.OnNewTurn();
		if (IsDead()&&Owner!=null)
		{
			Owner.Die();
		}
	}

	public override bool OverrideNormalFlag()
	{
		return false;
	}

	public override bool IsDead()
	{
		return Remaining() <= 0;
	}

	public PuzzleSkill Skill
	{
		get
		{
			return this.mSkill;
		}
	}
}
