using GameDataEditor;

/// <summary>
/// Read-only view over one tuning value (GameValueManager).
/// </summary>
public class GameDataValue : GDEDataWrapper<GDEValueData>
{
	public GameDataValue()
	{
	}

	public override int Id
	{
		get
		{
			return mGDEData.Id;
		}
	}

	public int Value
	{
		get
		{
			return mGDEData.Value;
		}
	}
}
