/// <summary>
/// Skill state with a turn-based lifetime that can never be popped by a neighbour.
/// </summary>
public class PuzzleStateWaterGun : PuzzleStateSkill
{
	public PuzzleStateWaterGun(PuzzleNodeInstance node, PuzzleNodeInstance.NodeState state, int life, PuzzleSkill skill):base(node,state,life,skill)
    {
    }

	public override bool CanPopByNeighbour(PuzzlePoppingMethod popMethod)
	{
		return false;
	}
}
