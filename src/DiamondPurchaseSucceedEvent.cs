using CitrusFramework;

/// <summary>
/// Diamonds were bought, with unlimited lives or not.
/// </summary>
public class DiamondPurchaseSucceedEvent : CitrusGameEvent
{
	public bool bUnlimited;
	public int Diamond;

	public DiamondPurchaseSucceedEvent(bool unlimited, int diamond)
	{
		bUnlimited = unlimited;
		Diamond = diamond;
	}
}
