using CitrusFramework;

/// <summary>
/// Raised after the player logged out of Facebook.
/// </summary>
public class FacebookLogOutEvent : CitrusGameEvent
{
}
