using CitrusFramework;

/// <summary>
/// Raised after the diamond view has closed.
/// </summary>
public class DiamondViewPostCloseEvent : CitrusGameEvent
{
}
