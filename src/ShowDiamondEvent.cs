using CitrusFramework;

/// <summary>
/// Opens the diamond view; bOnSale when opened from the sale banner.
/// </summary>
public class ShowDiamondEvent : CitrusGameEvent
{
	public bool bOnSale;

	public ShowDiamondEvent(bool onSale)
	{
		bOnSale = onSale;
	}
}
