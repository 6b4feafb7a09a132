using CitrusFramework;

/// <summary>
/// The count of battle item itemId changed.
/// </summary>
public class UpdateBattleItemEvent : CitrusGameEvent
{
	public int itemId;

	public UpdateBattleItemEvent(int itemId)
	{
		this.itemId = itemId;
	}
}
