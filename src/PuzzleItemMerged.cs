using System.Collections.Generic;

/// <summary>
/// Item-on-item merges: which merged item a tapped group of items becomes.
/// </summary>
public static class PuzzleItemMerged
{
	/// <summary>
	/// None unless the trigger is an item linked to at least one other item. Two lines give a
	/// cross (Merged_HV1), an area and a line a thick cross (Merged_HV3), two areas a big area
	/// (Merged_Area5), two Alls clear the board (Merged_All_All), and an All with anything else
	/// keeps the All (Merged_All_Changing); changingFrom is then the other item's colour.
	/// </summary>
	public static PuzzleNodeInstance.ItemType TryMergeToItem(PuzzleNodeInstance trigger, List<PuzzleNodeInstance> popList, out PuzzleNodeInstance.NodeValue changingFrom)
	{
		changingFrom = PuzzleNodeInstance.NodeValue.None;
		if (trigger == null || !trigger.IsItemNode() || popList == null)
			return PuzzleNodeInstance.ItemType.None;

		int lines = 0, areas = 0, alls = 0, items = 0;
		PuzzleNodeInstance other = null;
		foreach (var node in popList)
		{
			if (!node.IsItemNode())
				continue;
			items++;
			switch (node.Item)
			{
				case PuzzleNodeInstance.ItemType.H1:
				case PuzzleNodeInstance.ItemType.V1:
				case PuzzleNodeInstance.ItemType.HV1:
				case PuzzleNodeInstance.ItemType.Merged_HV1:
					lines++;
					break;
				case PuzzleNodeInstance.ItemType.Area3:
				case PuzzleNodeInstance.ItemType.Merged_HV3:
				case PuzzleNodeInstance.ItemType.Merged_Area5:
					areas++;
					break;
				case PuzzleNodeInstance.ItemType.All:
				case PuzzleNodeInstance.ItemType.Merged_All_All:
				case PuzzleNodeInstance.ItemType.Merged_All_Changing:
					alls++;
					break;
			}
			if (node.Item != PuzzleNodeInstance.ItemType.All && other == null)
				other = node;
		}

		if (items < 2)
			return PuzzleNodeInstance.ItemType.None;
		if (alls >= 2)
			return PuzzleNodeInstance.ItemType.Merged_All_All;
		if (alls == 1)
		{
			if (other != null)
				changingFrom = other.Value;
			return PuzzleNodeInstance.ItemType.Merged_All_Changing;
		}
		if (areas >= 2)
			return PuzzleNodeInstance.ItemType.Merged_Area5;
		if (areas == 1)
			return PuzzleNodeInstance.ItemType.Merged_HV3;
		return PuzzleNodeInstance.ItemType.Merged_HV1;
	}
}
