/*
 * Skill node that cannot be popped or generate items; unlike the blocker, it keeps the base drop
 * behaviour.
 */
using System.Collections.Generic;

public class PuzzleSkillNodeWaterGun : PuzzleNodeInstance
{
	public PuzzleSkillNodeWaterGun(NodeKey key,PuzzleBlock block,List<PuzzleBlock> subBlocks):base(key,block,subBlocks)
    {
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
}
