using CitrusFramework;

/// <summary>
/// The claw machine is ready for the next claw.
/// </summary>
public class ResetLottoryEvent : CitrusGameEvent
{
}
