using CitrusFramework;

/// <summary>
/// Opens the achievement view.
/// </summary>
public class ShowAchievementEvent : CitrusGameEvent
{
}
