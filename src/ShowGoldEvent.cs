using CitrusFramework;

/// <summary>
/// Opens the gold view.
/// </summary>
public class ShowGoldEvent : CitrusGameEvent
{
}
