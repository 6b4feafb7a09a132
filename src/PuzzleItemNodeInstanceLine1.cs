using System.Collections.Generic;

/// <summary>
/// A one-line item: H1 clears its row, V1 its column.
/// </summary>
public class PuzzleItemNodeInstanceLine1 : PuzzleItemNodeInstance
{
	public PuzzleItemNodeInstanceLine1(NodeKey key, PuzzleBlock block, List<PuzzleBlock> subBlocks) : base(key, block, subBlocks)
	{
	}

	/// <summary>
	/// Flips H1 and V1.
	/// </summary>
	public void ChangeDir()
	{
		Item = Item == ItemType.H1 ? ItemType.V1 : ItemType.H1;
		GeneratedKey.Prop.Item = Item;
		if (SceneNode != null)
			SceneNode.transform.Rotate(0f, 0f, 90f);
	}
}
