using CitrusFramework;

/// <summary>
/// A map reward view was closed after collecting.
/// </summary>
public class MapRewardCollectEvent : CitrusGameEvent
{
}
