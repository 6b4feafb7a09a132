using System.Collections.Generic;

/// <summary>
/// A quest on the quest board: hand in the Source items (SourceCount of each) for Bonus gold. It
/// is hidden until canShowTicks (DateTime ticks).
/// </summary>
[System.Serializable]
public class Quest
{
    public int Bonus;
    public long canShowTicks;
    public List<int> Source = new List<int>();
    public List<int> SourceCount = new List<int>();

    public Quest()
    {
    }

    public Quest(int bonus, long showTicks, List<int> source, List<int> sourceCount)
    {
        Bonus = bonus;
        canShowTicks = showTicks;
        Source = source;
        SourceCount = sourceCount;
    }
}
