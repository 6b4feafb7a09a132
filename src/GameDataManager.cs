/*
 * Keeps every schema's wrapped records in one map from schema name to an id-keyed dictionary. The
 * feature managers fill it with AddDataMap and then read it with GetDataMap. The first Instance
 * access loads the GDE data from the bundle path, unless the active scene is GameLoading.
 * GetDataMap indexes the map directly, so asking for a schema that was never added throws
 * KeyNotFoundException.
 */
using UnityEngine;
using System.Collections.Generic;
using GameDataEditor;
using UnityEngine.SceneManagement;

public partial class GameDataManager
{
    private static GameDataManager sSelf;
    protected Dictionary<string, Dictionary<int, IDataWrapper>> GameDataMap = new Dictionary<string, Dictionary<int, IDataWrapper>>();

    public static GameDataManager Instance
    {
        get
        {
            if (sSelf == null)
            {
                sSelf = new GameDataManager();
                sSelf.Init();
            }
            return sSelf;
        }
    }

    protected void Init()
    {
        if (SceneManager.GetActiveScene().name != "GameLoading")
        {
            GDEDataManagerEx.InitData("assets/abbundlesource/gde_data");
        }
    }

    /// <summary>
    /// Appends one wrapper per schema key to the caller's list without touching the cached map, so
    /// repeated calls add duplicates.
    /// </summary>
    public void GetData<TData,TWrapper>(string schemaName, List<TWrapper> list) where TData : IGDEData, new() where TWrapper : GDEDataWrapper<TData>, new()
    {
        List<string> keys = new List<string>();
        GDEDataManager.GetAllDataKeysBySchema(schemaName , out keys);
        keys.ForEach((string key) =>
        {
            TData data;
            GDEDataManager.DataDictionary.TryGetCustom(key, out data);
            TWrapper wrapper = new TWrapper();
            wrapper.SetData(data);
            list.Add(wrapper);
        });
    }

    public void AddDataMap<TData, TWrapper>(string schemaName) where TData : IGDEData, new() where TWrapper : GDEDataWrapper<TData>, new()
    {
        // Repeat registrations are ignored, so several managers may register one schema and share
        // the same dictionary instance.
        if (GameDataMap.ContainsKey(schemaName))
        {
            return;
        }
        List<TWrapper> list = new List<TWrapper>();
        List<string> keys = new List<string>();
        GDEDataManager.GetAllDataKeysBySchema(schemaName, out keys);
        keys.ForEach((string key) =>
        {
            TData data;
            GDEDataManager.DataDictionary.TryGetCustom(key, out data);
            TWrapper wrapper = new TWrapper();
            wrapper.SetData(data);
            list.Add(wrapper);
        });
        Dictionary<int, IDataWrapper> dic = new Dictionary<int, IDataWrapper>();
        foreach (var wrapper in list)
        {
            // Add throws on a repeated Id, so record ids must be unique within a schema.
            dic.Add(wrapper.Id, wrapper);
        }
        GameDataMap.Add(schemaName, dic);
    }

    public Dictionary<int, IDataWrapper> GetDataMap(string name)
    {
        return GameDataMap[name];
    }
}
