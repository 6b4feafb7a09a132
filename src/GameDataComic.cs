using GameDataEditor;

/// <summary>
/// Read-only view over one comic, shown at a level and location.
/// </summary>
public class GameDataComic : GDEDataWrapper<GDEComicData>
{
	public GameDataComic()
	{
	}

	public override int Id
	{
		get
		{
			return mGDEData.Id;
		}
	}

	public int Level
	{
		get
		{
			return mGDEData.Level;
		}
	}

	public string Location
	{
		get
		{
			return mGDEData.Location;
		}
	}
}
