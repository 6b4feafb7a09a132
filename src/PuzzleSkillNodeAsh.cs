/*
 * Skill node that cannot drop, pop or generate items, is not a normal node, and lets every node
 * pass by it.
 */
using System.Collections.Generic;

public class PuzzleSkillNodeAsh : PuzzleNodeInstance
{
	public PuzzleSkillNodeAsh(NodeKey key,PuzzleBlock block,List<PuzzleBlock> subBlocks):base(key,block,subBlocks)
    {
    }

	public override bool CanDrop()
	{
		return false;
	}

	public override bool CanPop(PuzzlePoppingMethod popMethod)
	{
		return false;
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
	/// Returns true whatever the node is.
	/// </summary>
	public override bool CanPassBy(PuzzleNode node)
	{
		return true;
	}
}
