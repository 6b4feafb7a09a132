using CitrusFramework;

/// <summary>
/// Skips the tutorial text being typed.
/// </summary>
public class TutorialSkipEvent : CitrusGameEvent
{
}
