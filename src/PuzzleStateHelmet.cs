/// <summary>
/// Skill state whose hit points start at the damage of the skill's first act, and each Pop
/// subtracts the method's damage. While hp is above 0, Bottom and Chain pops are refused and Item
/// pops accepted. Neighbour pops count only while hp remains and the neighbour's Value equals the
/// owner's. At hp 0 or below it is dead, so the skill base's OnNewTurn kills the owner.
/// </summary>
public class PuzzleStateHelmet : PuzzleStateSkill
{
	protected int mHp;

	public int Hp
	{
		get
		{
			return mHp;
		}
	}

	public PuzzleStateHelmet(PuzzleNodeInstance node, PuzzleNodeInstance.NodeState state, int life, PuzzleSkill skill) : base(node, state, life, skill)
	{
		mHp = mSkill.StartAct().Damage();
	}

	public override void Pop(PuzzlePoppingMethod popMethod)
	{
		base.Pop(popMethod);

		mHp -= popMethod.Damage;
	}

	public override bool CanPopNode()
	{
		return base.CanPopNode() && mHp <= 0;
	}

	public override bool CanPop(PuzzlePoppingMethod popMethod)
	{
		if (CanPopNode() || popMethod.NeighbourPopNode != null)
		{
			return base.CanPop(popMethod);
		}

		if (popMethod.PoppingType == PuzzlePoppingMethod.ElimitateType.Bottom)
		{
            return false;
		}
		if (popMethod.PoppingType == PuzzlePoppingMethod.ElimitateType.Chain)
		{
			return false;
		}
		if (popMethod.PoppingType == PuzzlePoppingMethod.ElimitateType.Item)
		{
			return true;
		}

		return base.CanPop(popMethod);
	}

	public override bool CanPopByNeighbour(PuzzlePoppingMethod popMethod)
	{
		return Hp>0&&Owner.Value == (popMethod.NeighbourPopNode as PuzzleNodeInstance).Value;
	}

	public override bool OverrideNormalFlag()
	{
		return true;
	}

	public override bool IsDead()
	{
		// A hit-point overshoot below zero counts as dead too; turn expiry is no longer checked.
		return Hp <= 0;
	}
}
