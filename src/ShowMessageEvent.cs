using CitrusFramework;

/// <summary>
/// Shows the message of a localisation key, with an optional extra text.
/// </summary>
public class ShowMessageEvent : CitrusGameEvent
{
	public string message;
	public string extra;

	public ShowMessageEvent(string message, string extra = null)
	{
		this.message = message;
		this.extra = extra;
	}
}
