using CitrusFramework;

/// <summary>
/// Closes the open confirmation view.
/// </summary>
public class ConfirmationCloseEvent : CitrusGameEvent
{
}
