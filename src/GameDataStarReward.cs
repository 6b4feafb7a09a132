using GameDataEditor;

/// <summary>
/// Read-only view over one star reward.
/// </summary>
public class GameDataStarReward : GDEDataWrapper<GDEStarRewardData>
{
	public GameDataStarReward()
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
