/*
 * Popping runs the normal pop, puts the same node instance back on its block, then executes a
 * forced Combo key with the previous value.
 */
using UnityEngine;

public class GamePuzzleNodeToCombo : GamePuzzleNode
{
	private const float DelayOfChange = 0.6f;

	public override void DoPop ()
	{
		var oldValue = this.NodeInstance.Value;

		var block = this.NodeInstance.StayingBlock;
		var node = this.NodeInstance;

		base.DoPop ();

		block.Stay (node);

		var key = new PuzzleNodeInstance.NodeKey ();

		key.Prop.Value = oldValue;
		key.Force = true;
		key.Prop.Combo = true;

		block.ExecuteKey (key);
	}
}
