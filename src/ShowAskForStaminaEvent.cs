using CitrusFramework;

/// <summary>
/// Opens the friend view asking for lives.
/// </summary>
public class ShowAskForStaminaEvent : CitrusGameEvent
{
}
