using System.Collections.Generic;

/// <summary>
/// An item piece. It links only with other items (for merges) and, when popped, pops every node
/// in its pattern as one item group.
/// </summary>
public class PuzzleItemNodeInstance : PuzzleNodeInstance
{
	protected bool mBlasted;

	public PuzzleItemNodeInstance(NodeKey key, PuzzleBlock block, List<PuzzleBlock> subBlocks) : base(key, block, subBlocks)
	{
		Type = NodeType.Item;
	}

	public override bool IsNormalNode()
	{
		return false;
	}

	public override bool ContinuousTo(PuzzleNodeInstance node)
	{
		return node.IsItemNode() && CanBePopped() && node.CanBePopped();
	}

	/// <summary>
	/// The blast group is taken while the item still stands on its block, then the item pops and
	/// the group follows.
	/// </summary>
	protected override void DoPop(PuzzlePoppingMethod method)
	{
		if (mBlasted || StayingBlock == null)
		{
			base.DoPop(method);
			return;
		}
		mBlasted = true;
		var group = new PuzzlePopGroupItem(this, GetBlastBlocks());
		base.DoPop(method);
		group.Pop(false);
	}

	/// <summary>
	/// The blocks this item hits.
	/// </summary>
	public virtual List<PuzzleBlockInstance> GetBlastBlocks()
	{
		PuzzlePatternGroup group = null;
		var b = StayingBlock;
		switch (Item)
		{
			case ItemType.H1:
				group = new PuzzlePatternGroup(b, PuzzlePatternGroup.Pattern.Hor, PuzzlePatternGroup.Offset1, PuzzlePatternGroup.RangeUnimitedLine1);
				break;
			case ItemType.V1:
				group = new PuzzlePatternGroup(b, PuzzlePatternGroup.Pattern.Ver, PuzzlePatternGroup.Offset1, PuzzlePatternGroup.RangeUnimitedLine1);
				break;
			case ItemType.HV1:
			case ItemType.Merged_HV1:
				group = new PuzzlePatternGroup(b, PuzzlePatternGroup.Pattern.HV, PuzzlePatternGroup.Offset1, PuzzlePatternGroup.RangeUnimitedLine1);
				break;
			case ItemType.Merged_HV3:
				group = new PuzzlePatternGroup(b, PuzzlePatternGroup.Pattern.HV, PuzzlePatternGroup.Offset3, PuzzlePatternGroup.RangeUnlimitedLine3);
				break;
			case ItemType.Area3:
				group = new PuzzlePatternGroup(b, PuzzlePatternGroup.Pattern.Area, PuzzlePatternGroup.Offset3, PuzzlePatternGroup.RangeArea3);
				break;
			case ItemType.Merged_Area5:
				group = new PuzzlePatternGroup(b, PuzzlePatternGroup.Pattern.Area, PuzzlePatternGroup.Offset5, PuzzlePatternGroup.RangeArea5);
				break;
			case ItemType.Merged_All_All:
				group = new PuzzlePatternGroup(b, PuzzlePatternGroup.Pattern.All, null, null);
				break;
			case ItemType.All:
			case ItemType.Merged_All_Changing:
				group = new PuzzlePatternGroup(b, PuzzlePatternGroup.Pattern.NodeColor, PuzzlePatternGroup.Offset1, PuzzlePatternGroup.RangeArea1, BlastColour());
				break;
		}
		return group != null ? group.BlockList : new List<PuzzleBlockInstance>();
	}

	/// <summary>
	/// An All merged with another item (its sources then hold that item) takes the other's colour.
	/// </summary>
	NodeValue BlastColour()
	{
		if (SourceBlocks != null)
		{
			foreach (var n in SourceBlocks)
			{
				if (n != this && n.IsItemNode() && n.Item != ItemType.All)
					return n.Value;
			}
		}
		return Value;
	}
}
