using CitrusFramework;

/// <summary>
/// The map's video offer changed.
/// </summary>
public class MapAdsUpdateEvent : CitrusGameEvent
{
}
