using CitrusFramework;

/// <summary>
/// Raised when the feedback view has sent its message.
/// </summary>
public class FeedbackCloseEvent : CitrusGameEvent
{
}
