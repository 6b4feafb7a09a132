using GameDataEditor;

/// <summary>
/// Read-only view over one world unlock.
/// </summary>
public class GameDataDeblocking : GDEDataWrapper<GDEdeblockingData>
{
	public GameDataDeblocking()
	{
	}

	public override int Id
	{
		get
		{
			return mGDEData.Id;
		}
	}
}
