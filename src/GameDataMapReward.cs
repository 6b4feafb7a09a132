using GameDataEditor;

/// <summary>
/// Read-only view over the reward given on the map after a level; the id is the level.
/// </summary>
public class GameDataMapReward : GDEDataWrapper<GDEMapRewardData>
{
	public GameDataMapReward()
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
	/// The row itself: Content and Count are parallel lists, Desc the text.
	/// </summary>
	public GDEMapRewardData mapReward
	{
		get
		{
			return mGDEData;
		}
	}
}
