using CitrusFramework;

/// <summary>
/// Unloads the pet of the puzzle scene.
/// </summary>
public class UnloadCharacterEvent : CitrusGameEvent
{
}
