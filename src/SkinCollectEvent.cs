using CitrusFramework;

/// <summary>
/// A skin of the ally was collected.
/// </summary>
public class SkinCollectEvent : CitrusGameEvent
{
	public int allyId;

	public SkinCollectEvent(int allyId)
	{
		this.allyId = allyId;
	}
}
