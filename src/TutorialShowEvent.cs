using CitrusFramework;

/// <summary>
/// A tutorial step is shown.
/// </summary>
public class TutorialShowEvent : CitrusGameEvent
{
}
