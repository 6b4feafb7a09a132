using CitrusFramework;

/// <summary>
/// A view opened (+1) or closed (-1) over the scene.
/// </summary>
public class OverlayUpdateEvent : CitrusGameEvent
{
	public int delta;

	public OverlayUpdateEvent(int delta)
	{
		this.delta = delta;
	}
}
