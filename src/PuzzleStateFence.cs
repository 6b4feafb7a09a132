/// <summary>
/// Fence state whose Life is the hits left. Each Pop forwards to the scene state, then subtracts
/// the method's damage. While Life is above 0, CanPop still accepts Bottom, Chain, Item, PuzzleItem
/// and Skill pops so they can wear it down. Neighbour pops and other types go to the owner check.
/// It locks belts, blocks dropping until Life is at or below 0, and its key always reports Fence.
/// </summary>
public class PuzzleStateFence : PuzzleState
{
	public PuzzleStateFence(PuzzleNodeInstance node, PuzzleNodeInstance.NodeState state, int life) : base(node, state, life)
	{
	}

	public override void Pop(PuzzlePoppingMethod popMethod)
	{
		base.Pop(popMethod);
		Life -= popMethod.Damage;
	}

	public override PuzzleNodeInstance.StateKey GenerateKey()
	{
		return new PuzzleNodeInstance.StateKey
		{
			State = PuzzleNodeInstance.NodeState.Fence,
			Life = Life
		};
	}

	public override bool CanLockBelt()
	{
		return true;
	}

	public override bool CanPopNode()
	{
		return base.CanPopNode() && Life <= 0;
	}

	public override bool CanPop(PuzzlePoppingMethod popMethod)
	{
		if (CanPopNode() || popMethod.NeighbourPopNode != null)
		{
			return base.CanPop(popMethod);
		}
		if (popMethod.PoppingType == PuzzlePoppingMethod.ElimitateType.Bottom)
		{
			return true;
		}
		if (popMethod.PoppingType == PuzzlePoppingMethod.ElimitateType.Chain)
		{
			return true;
		}
		if (popMethod.PoppingType == PuzzlePoppingMethod.ElimitateType.Item)
		{
			return true;
		}
		if (popMethod.PoppingType == PuzzlePoppingMethod.ElimitateType.PuzzleItem)
		{
			return true;
		}
		if (popMethod.PoppingType == PuzzlePoppingMethod.ElimitateType.Skill)
		{
			return true;
		}
		return base.CanPop(popMethod);
	}

	public override bool IsDead()
	{
		// Overkill below zero counts as dead too.
		return Life <= 0;
	}

	public override bool CanDrop()
	{
		return Life <= 0;
	}

	public override bool OverrideNormalFlag()
	{
		return false;
	}

	public override bool CanPopByNeighbour(PuzzlePoppingMethod popMethod)
	{
		return true;
	}
}
