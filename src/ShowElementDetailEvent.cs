using CitrusFramework;

/// <summary>
/// Opens the element detail view.
/// </summary>
public class ShowElementDetailEvent : CitrusGameEvent
{
}
