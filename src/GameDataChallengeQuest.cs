using GameDataEditor;

/// <summary>
/// Read-only view over one challenge quest.
/// </summary>
public class GameDataChallengeQuest : GDEDataWrapper<GDEChallengeQuestData>
{
	public GameDataChallengeQuest()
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
