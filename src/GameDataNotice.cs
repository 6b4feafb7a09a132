using GameDataEditor;

/// <summary>
/// Read-only view over one system notice.
/// </summary>
public class GameDataNotice : GDEDataWrapper<GDENoticeData>
{
	public GameDataNotice()
	{
	}

	public override int Id
	{
		get
		{
			return mGDEData.Id;
		}
	}

	public string Name
	{
		get
		{
			return mGDEData.Name;
		}
	}

	public string Desc
	{
		get
		{
			return mGDEData.Desc;
		}
	}
}
