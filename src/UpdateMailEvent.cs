using CitrusFramework;

/// <summary>
/// The Facebook requests were read again.
/// </summary>
public class UpdateMailEvent : CitrusGameEvent
{
}
