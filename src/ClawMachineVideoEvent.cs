using CitrusFramework;

/// <summary>
/// Raised by AdsUtility when its rewarded video ends.
/// </summary>
public class ClawMachineVideoEvent : CitrusGameEvent
{
}
