/*
 * Registers the Notice schema with GameDataManager when Instance is first read, and exposes the
 * shared id-keyed map as NoticeDic with no lookup helpers of its own.
 */
using UnityEngine;
using System.Collections.Generic;
using GameDataEditor;

public class GameNoticeManager
{
    private static GameNoticeManager sSelf;
    public Dictionary<int, GameDataManager.IDataWrapper> NoticeDic;
    private string SchemaNotice = "Notice";

    public static GameNoticeManager Instance
	{
		get
		{
			if(sSelf==null)
			{
				sSelf = new GameNoticeManager();
				sSelf.Init();
			}
			return sSelf;
		}
	}

    private void Init()
    {
        GameDataManager.Instance.AddDataMap<GDENoticeData, GameDataNotice>(SchemaNotice);
        NoticeDic = GameDataManager.Instance.GetDataMap(SchemaNotice);
    }

}
