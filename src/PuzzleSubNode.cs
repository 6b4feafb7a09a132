/// <summary>
/// Extra cell of a multi-cell plant node. It passes state queries and the effective node on to its
/// owner, and Lock, UnLock, Idle and DoPop do nothing. The owner is cast to PuzzleNodePlant, and
/// the sub-node at index i is active only when the plant's HitPoint equals i+1; for example, index
/// 0 is active at HitPoint 1. Only the active one forwards pops, but PuzzleItem pops are checked on
/// any sub-node. Die just leaves the block.
/// </summary>
public class PuzzleSubNode : PuzzleNodeInstance
{
	private PuzzleNode mOwner;

	private int subNodeIndex;

	public PuzzleSubNode(PuzzleNodeInstance.NodeKey key, PuzzleBlock block, PuzzleNode owner, int index) : base(key, block, null)
	{
		mOwner = owner;
		subNodeIndex = index;
	}

	public override bool CanDrop()
	{
		return false;
	}

	public override void Lock()
	{
	}

	public override void DoIdle()
	{
	}

	public override bool IsInState(GamePuzzleNodeFSM.StateUniqueId id)
	{
		return mOwner.IsInState(id);
	}

	public override void UnLock()
	{
	}

	public override bool CanPoppedByNeighbour(PuzzlePoppingMethod popMethod)
	{
		return Popable(popMethod);
	}

    public override void Pop(PuzzlePoppingMethod popMethod)
	{
		var node = mOwner as PuzzleNodePlant;

		if (node.HitPoint == subNodeIndex+1)
		{
			node.PopFromSubNode(popMethod);
		}
	}

	protected override void DoPop(PuzzlePoppingMethod method)
	{
	}

	public override bool CanGenerateItem()
	{
		return false;
	}

	public override bool ContinuousTo(PuzzleNodeInstance node)
	{
		return false;
	}

    public override void Die()
    {
		QuitBlock();
    }

    public override bool CanPopNeighbour(PuzzlePoppingMethod popMethod)
	{
		return false;
	}

	public override bool CanPop(PuzzlePoppingMethod popMethod)
	{
		var node = mOwner as PuzzleNodePlant;
		
		if (popMethod.PoppingType==PuzzlePoppingMethod.ElimitateType.PuzzleItem)
		{
			return node.CanPopFromSubNode(popMethod);
		}
		else
		{
			return node.HitPoint == subNodeIndex+1 && node.CanPopFromSubNode(popMethod);
		}
	}

	public override bool CanBePopped()
	{
		return false;
	}

	public override bool IsOccupiedNode()
	{
		var node = mOwner as PuzzleNodePlant;
		return node.HitPoint == subNodeIndex+1;
	}

	public override PuzzleNodeInstance GetEffectiveNode()
	{
		return (mOwner as PuzzleNodeInstance).GetEffectiveNode();
	}
}
