using System.Collections.Generic;

/// <summary>
/// The nodes an item's blast reaches: the item itself first, then every node on the hit blocks.
/// </summary>
public class PuzzlePopGroupItem : PuzzlePopGroup
{
	public PuzzlePopGroupItem(PuzzleNodeInstance trigger, List<PuzzleBlockInstance> blocks) : base(trigger)
	{
		mPopList.Add(trigger);
		foreach (var b in blocks)
		{
			if (b == null || !b.ValidBlock() || b.StayingNode == null || mPopList.Contains(b.StayingNode))
				continue;
			mPopList.Add(b.StayingNode);
		}
		InitExtraPopList();
	}

	protected override PuzzlePoppingMethod CreatePoppingMethod()
	{
		var pop = mTrigger.CreatePoppingMethod(PuzzlePoppingMethod.ElimitateType.Item);
		pop.PoppingGroup = this;
		return pop;
	}

	/// <summary>
	/// Every reachable node pops; the item itself is already popping.
	/// </summary>
	public override void Pop(bool delay = true)
	{
		var method = GetPoppingMethod();
		foreach (var node in mPopList.ToArray())
		{
			if (node != mTrigger && node.CanPop(method))
				node.Pop(method);
		}
		PopExtra();
		PostPop();
	}
}
