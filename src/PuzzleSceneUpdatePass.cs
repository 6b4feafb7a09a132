/// <summary>
/// Passes of one scene update, in the order they run (GameMain.OnSceneUpdate is told of each).
/// </summary>
public enum PuzzleSceneUpdatePass
{
	Drop,
	Generate,
	Idle,
	TurnEnd,
}
