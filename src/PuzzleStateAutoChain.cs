/// <summary>
/// State that marks its node as a combo node and returns false for OverrideNormalFlag.
/// </summary>
public class PuzzleStateAutoChain : PuzzleState
{
	public PuzzleStateAutoChain(PuzzleNodeInstance node, PuzzleNodeInstance.NodeState state, int life) : base(node, state, life)
	{
	}

	public override bool IsComboNode()
	{
		return true;
	}

	public override bool OverrideNormalFlag()
	{
		return false;
	}
}
