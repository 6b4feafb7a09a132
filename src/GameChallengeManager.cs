/*
 * Registers the Challenge and ChallengeQuest schemas with the shared GameDataManager registry and
 * offers id lookups over the resulting maps. The Instance getter creates the singleton and runs
 * Init once, so both dictionaries are set before any getter is reached.
 */
using UnityEngine;
using System.Collections.Generic;
using GameDataEditor;

public class GameChallengeManager
{
    private static GameChallengeManager sSelf;
    private static string SchemaChallenge = "Challenge";
	private static string SchemaChallengeQuest = "ChallengeQuest";

    public static GameChallengeManager Instance
    {
        get
        {
            if (sSelf == null)
            {
                sSelf = new GameChallengeManager();
                sSelf.Init();
            }
            return sSelf;
        }
    }

    public Dictionary<int, GameDataManager.IDataWrapper> ChallengeDic;
	public Dictionary<int, GameDataManager.IDataWrapper> ChallengeQuestDic;

    private void Init()
    {
        GameDataManager.Instance.AddDataMap<GDEChallengeData, GameDataChallenge>(SchemaChallenge);
        ChallengeDic = GameDataManager.Instance.GetDataMap(SchemaChallenge);

		GameDataManager.Instance.AddDataMap<GDEChallengeQuestData, GameDataChallengeQuest>(SchemaChallengeQuest);
		ChallengeQuestDic = GameDataManager.Instance.GetDataMap(SchemaChallengeQuest);
	}

    /// <summary>
    /// An unknown id throws KeyNotFoundException because the map is indexed directly.
    /// </summary>
    public GameDataChallenge GetChallenge(int id)
    {
        return ChallengeDic[id] as GameDataChallenge;
    }

	/// <summary>
	/// This uses the same direct indexing as GetChallenge, so a missing id throws.
	/// </summary>
	public GameDataChallengeQuest GetChallengeQuest(int id){
		return ChallengeQuestDic[id] as GameDataChallengeQuest;
	}
}
