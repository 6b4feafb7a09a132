using CitrusFramework;

/// <summary>
/// Opens the friend view sending lives.
/// </summary>
public class ShowSendStaminaEvent : CitrusGameEvent
{
}
