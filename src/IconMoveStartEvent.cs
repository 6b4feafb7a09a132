using CitrusFramework;

/// <summary>
/// The player's map icon starts moving to a level.
/// </summary>
public class IconMoveStartEvent : CitrusGameEvent
{
}
