/// <summary>
/// Core of a board piece: the part every node shares, whether it lives on the board as an
/// instance or only as a sub cell of another node.
/// </summary>
public abstract class PuzzleNode
{
	/// <summary>
	/// True when the node's view state machine is in the given state.
	/// </summary>
	public virtual bool IsInState(GamePuzzleNodeFSM.StateUniqueId id)
	{
		return false;
	}
}
