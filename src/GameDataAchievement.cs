using GameDataEditor;

/// <summary>
/// Read-only view over one achievement; ids run 0..N-1.
/// </summary>
public class GameDataAchievement : GDEDataWrapper<GDEAchievementData>
{
	public GameDataAchievement()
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
	/// The row itself; Type 1 is a daily achievement, reset every day.
	/// </summary>
	public GDEAchievementData Achievement
	{
		get
		{
			return mGDEData;
		}
	}
}
