using CitrusFramework;

/// <summary>
/// A Facebook share of the given mode ended.
/// </summary>
public class ShareFinishedEvent : CitrusGameEvent
{
	public FacebookShareMode mode;

	public ShareFinishedEvent(FacebookShareMode mode)
	{
		this.mode = mode;
	}
}
