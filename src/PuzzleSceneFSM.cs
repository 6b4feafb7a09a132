/// <summary>
/// State of the whole board: Init until the first settle, Running while anything moves, pops or
/// is locked, Idle once a full frame passes with everything at rest.
/// </summary>
public class PuzzleSceneFSM
{
	public enum StateUniqueId
	{
		Init,
		Running,
		Idle,
	}

	protected StateUniqueId mState = StateUniqueId.Init;

	public bool IsInState(StateUniqueId id)
	{
		return mState == id;
	}

	public StateUniqueId State
	{
		get { return mState; }
	}

	public void ChangeState(StateUniqueId id)
	{
		mState = id;
	}
}
