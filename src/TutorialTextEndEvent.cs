using CitrusFramework;

/// <summary>
/// The tutorial text finished typing.
/// </summary>
public class TutorialTextEndEvent : CitrusGameEvent
{
}
