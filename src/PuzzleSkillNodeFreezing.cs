/*
 * Skill node that delays its own pop. Pop only records the hit, and the next OnNewTurn runs the
 * real base pop as a SelfPop.
 */
using System.Collections.Generic;

public class PuzzleSkillNodeFreezing : PuzzleNodeInstance
{
	protected bool mPopped;

	public PuzzleSkillNodeFreezing(NodeKey key,PuzzleBlock block,List<PuzzleBlock> subBlocks):base(key,block,subBlocks)
    {
    }

	public override bool ContinuousTo(PuzzleNodeInstance node)
	{
		return false;
	}

	public override void Pop(PuzzlePoppingMethod popMethod)
	{
		// The base Pop is skipped here, so the node stays on the board until the turn ends.
		mPopped = true;
	}

	public override bool CanDrop()
	{
		return true;
	}

	public override bool CanGenerateItem()
	{
		return false;
	}

	public override bool IsNormalNode()
	{
		return false;
	}

	public override bool IsSkillNode()
	{
		return true;
	}

	/// <summary>
	/// Lets neighbour pops reach this node even though it is not a normal node.
	/// </summary>
	public override bool CanPoppedByNeighbour(PuzzlePoppingMethod popMethod)
	{
		return true;
	}

	public override void OnNewTurn()
	{
		base.OnNewTurn();

		if (mPopped)
		{
			base.Pop(CreatePoppingMethod(PuzzlePoppingMethod.ElimitateType.SelfPop));
		}
	}
}
