/*
 * Registers the MapReward schema and searches it for the reward whose first content entry matches
 * a piece id.
 */
using UnityEngine;
using System.Collections.Generic;
using GameDataEditor;

public class GameMapRewardManager
{
    private static GameMapRewardManager sSelf;
    public Dictionary<int, GameDataManager.IDataWrapper> MapRewardDic;

    protected string SchemaReward = "MapReward";

    public static GameMapRewardManager Instance
    {
        get
        {
            if (sSelf == null)
            {
                sSelf = new GameMapRewardManager();
                sSelf.Init();
            }
            return sSelf;
        }
    }

    private void Init()
    {
        GameDataManager.Instance.AddDataMap<GDEMapRewardData, GameDataMapReward>(SchemaReward);
        MapRewardDic = GameDataManager.Instance.GetDataMap(SchemaReward);
    }

	/// <summary>
	/// Returns the first match's map key, which is the reward's Id, or -1 when none matches. Only
	/// Content[0] of each reward is compared.
	/// </summary>
	public int FindPieceLevel(int pieceId)
	{
		foreach (var item in MapRewardDic)
		{
			if ((item.Value as GameDataMapReward).mapReward.Content[0] == pieceId)
				return item.Key;
		}
		return -1;
	}
}
