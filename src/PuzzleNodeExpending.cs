using System.Collections.Generic;

/// <summary>
/// A locker that spreads: on a new turn in which no expander was hit, one of them copies itself
/// onto a neighbouring normal node (chocolate, fire).
/// </summary>
public class PuzzleNodeExpending : PuzzleLockerNodeNoneColor
{
	public PuzzleNodeExpending(NodeKey key, PuzzleBlock block, List<PuzzleBlock> subBlocks) : base(key, block, subBlocks)
	{
	}

	/// <summary>
	/// The key of the node it spreads.
	/// </summary>
	public virtual NodeKey GetExpandKey()
	{
		var key = new NodeKey();
		key.Prop.Copy(GeneratedKey.Prop);
		key.Force = true;
		return key;
	}

	public virtual bool CanExpand()
	{
		return StayingBlock != null && !mLocked && GetExpandTargets().Count > 0;
	}

	/// <summary>
	/// Neighbouring blocks holding a plain normal node.
	/// </summary>
	public List<PuzzleBlockInstance> GetExpandTargets()
	{
		var list = new List<PuzzleBlockInstance>();
		foreach (var nb in GetNeighbourNodes())
		{
			if (nb.Type == NodeType.Normal && nb.IsNormalNode() && nb.CanBePopped() && nb.StayingBlock != null)
				list.Add(nb.StayingBlock);
		}
		return list;
	}
}
