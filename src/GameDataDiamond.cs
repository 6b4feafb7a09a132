using GameDataEditor;

/// <summary>
/// Read-only view over one diamond pack of the store.
/// </summary>
public class GameDataDiamond : GDEDataWrapper<GDEDiamondData>
{
	public GameDataDiamond()
	{
	}

	public override int Id
	{
		get
		{
			return mGDEData.Id;
		}
	}

	/// <summary>
	/// The row itself: PurchaseId, Diamond, Price and Unlimited (1 also grants unlimited lives).
	/// </summary>
	public GDEDiamondData diamondInformation
	{
		get
		{
			return mGDEData;
		}
	}
}
