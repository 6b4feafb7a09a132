using CitrusFramework;

/// <summary>
/// Opens the free skin view.
/// </summary>
public class ShowFreeSkinEvent : CitrusGameEvent
{
}
