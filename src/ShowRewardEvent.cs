using System.Collections.Generic;
using CitrusFramework;

/// <summary>
/// Shows the rewards given: item ids with their counts.
/// </summary>
public class ShowRewardEvent : CitrusGameEvent
{
	public List<int> ItemIds;
	public List<int> ItemCounts;

	public ShowRewardEvent(List<int> ids, List<int> counts)
	{
		ItemIds = ids;
		ItemCounts = counts;
	}
}
