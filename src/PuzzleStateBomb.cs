/// <summary>
/// State that counts turns and ends the game on the turn the counter equals a nonzero Life. A Life
/// of 0 disables the countdown.
/// </summary>
public class PuzzleStateBomb : PuzzleState
{
	public PuzzleStateBomb(PuzzleNodeInstance node, PuzzleNodeInstance.NodeState state, int life) : base(node, state, life)
	{
	}

	public override void OnNewTurn()
	{
		base.OnNewTurn();

		if (Life != 0 && mCounter == Life)
		{
			PlayState();
		}
	}

	public override void PlayState()
	{
		base.PlayState();
		GameMain.Instance.EndGame();
	}

	public override bool OverrideNormalFlag()
	{
		return false;
	}
}
