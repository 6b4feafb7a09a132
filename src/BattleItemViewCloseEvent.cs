using CitrusFramework;

/// <summary>
/// The battle item view for itemId closed.
/// </summary>
public class BattleItemViewCloseEvent : CitrusGameEvent
{
	public int itemId;

	public BattleItemViewCloseEvent(int itemId)
	{
		this.itemId = itemId;
	}
}
