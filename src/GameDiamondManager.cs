/*
 * Registers the Diamond schema through GameDataManager on first Instance access, and searches the
 * loaded products by purchase id.
 */
using UnityEngine;
using System.Collections.Generic;
using GameDataEditor;

public class GameDiamondManager
{
    private static GameDiamondManager sSelf;
    public Dictionary<int, GameDataManager.IDataWrapper> DiamondProductDic;

    protected string SchemaDiamond = "Diamond";
    public static int DiamondProductCount = 6;

    public static GameDiamondManager Instance
    {
        get
        {
            if (sSelf == null)
            {
                sSelf = new GameDiamondManager();
                sSelf.Init();
            }
            return sSelf;
        }
    }

    private void Init()
    {
        GameDataManager.Instance.AddDataMap<GDEDiamondData, GameDataDiamond>(SchemaDiamond);
        DiamondProductDic = GameDataManager.Instance.GetDataMap(SchemaDiamond);
    }
    /// <summary>
    /// Looks products up by the keys 0 through Count-1, so product ids are expected to run
    /// contiguously from 0; a missing key in that range throws KeyNotFoundException. It returns the
    /// first product whose PurchaseId equals ItemId, or null.
    /// </summary>
    public GameDataDiamond GetDiamondDataByItemId(string ItemId)
    {
        for (int i = 0; i < DiamondProductDic.Count; i++)
        {
            var curDiamondData = DiamondProductDic[i] as GameDataDiamond;
            if (curDiamondData.diamondInformation.PurchaseId == ItemId)
            {
                return curDiamondData;
            }
        }
        return null;
    }
}
