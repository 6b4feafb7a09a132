using UnityEngine;

public class GamePuzzleNodeToCombo : GamePuzzleNode
{
	private const float DelayOfChange = 0.6f;

	/// <summary>
	/// Pops this piece, then puts the same instance back into its block and forces a combo node
	/// with the old value.
	/// </summary>
	public override void DoPop ()
	{
		// Read before base.DoPop, because the popped instance may not keep its value.
		var oValue = this.NodeInstance.Value;

		var o = this.NodeInstance.StayingBlock;
		var k = this.NodeInstance;

		base.DoPop ();

		o.Stay (k);

		var p = new PuzzleNodeInstance.NodeKey ();

		p.Prop.Value = oValue;
		p.Force = true;
		p.Prop.Combo = true;

		o.ExecuteKey (p);
	}
}
