public class PuzzleStateWaterGun : PuzzleStateSkill
{
	public PuzzleStateWaterGun(PuzzleNodeInstance node, PuzzleNodeInstance.NodeState s, int l, PuzzleSkill skill):base(node,s,l,skill)
    {
    }

	/// <summary>
	/// The water gun is never popped by neighbours.
	/// </summary>
	public override bool CanPopByNeighbour(PuzzlePoppingMethod popMethod)
	{
		return false;
	}
}
