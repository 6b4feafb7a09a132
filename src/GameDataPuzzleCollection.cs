using GameDataEditor;

/// <summary>
/// Read-only view over one puzzle collection.
/// </summary>
public class GameDataPuzzleCollection : GDEDataWrapper<GDEPuzzleCollectionData>
{
	public GameDataPuzzleCollection()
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
