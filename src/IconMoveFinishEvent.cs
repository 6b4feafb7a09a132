using CitrusFramework;

/// <summary>
/// The player's map icon reached its level.
/// </summary>
public class IconMoveFinishEvent : CitrusGameEvent
{
}
