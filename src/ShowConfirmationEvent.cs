using CitrusFramework;

/// <summary>
/// Asks the player to confirm; yesCallback runs on yes.
/// </summary>
public class ShowConfirmationEvent : CitrusGameEvent
{
	public string info;
	public Callback yesCallback;

	public ShowConfirmationEvent(string info, Callback yes)
	{
		this.info = info;
		yesCallback = yes;
	}
}
