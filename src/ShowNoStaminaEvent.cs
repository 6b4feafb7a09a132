using CitrusFramework;

/// <summary>
/// Opens the restore-life view when lives are out.
/// </summary>
public class ShowNoStaminaEvent : CitrusGameEvent
{
}
