/// <summary>
/// One board cell: where it is and which node stays on it.
/// </summary>
public abstract class PuzzleBlock
{
	/// <summary>
	/// Cell coordinate; y is the row, 0 at the top.
	/// </summary>
	public struct BlockCoord
	{
		public int x;
		public int y;

		public BlockCoord(int x, int y)
		{
			this.x = x;
			this.y = y;
		}
	}

	public BlockCoord Coord;

	public PuzzleNodeInstance StayingNode;

	/// <summary>
	/// A usable cell of the board.
	/// </summary>
	public abstract bool ValidBlock();

	/// <summary>
	/// The cell has a scene instance (it is part of the board, not an empty slot).
	/// </summary>
	public abstract bool IsSceneBlock();

	public abstract PuzzleBlock GetCoordNeighbour(PuzzleScene.PuzzleDir dir);

	/// <summary>
	/// The node now occupies this block.
	/// </summary>
	public virtual void Stay(PuzzleNodeInstance node)
	{
		StayingNode = node;
		if (node != null)
			node.StayingBlock = this as PuzzleBlockInstance;
	}

	/// <summary>
	/// Binds the node to this block: its view moves here.
	/// </summary>
	public virtual void BindNode(PuzzleNodeInstance node)
	{
		if (node != null)
			node.StayingBlock = this as PuzzleBlockInstance;
	}
}
