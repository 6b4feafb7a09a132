/*
 * Skill node held in place: it does not drop or generate items, and CanPop refuses every popping
 * method.
 */
using System.Collections.Generic;

public class PuzzleSkillNodeBlocker : PuzzleNodeInstance
{
	public PuzzleSkillNodeBlocker(NodeKey key,PuzzleBlock block,List<PuzzleBlock> subBlocks):base(key,block,subBlocks)
    {
    }

	public override bool CanDrop()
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

	public override bool CanPop(PuzzlePoppingMethod popMethod)
	{
		return false;
	}
}
