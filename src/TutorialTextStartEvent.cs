using CitrusFramework;

/// <summary>
/// The tutorial text started typing.
/// </summary>
public class TutorialTextStartEvent : CitrusGameEvent
{
}
