/*
 * Registers the PuzzleCollection schema with GameDataManager on first access to Instance. It then
 * returns collection wrappers by id from the resulting shared map.
 */
using UnityEngine;
using System.Collections.Generic;
using GameDataEditor;

public class GameCollectionManager
{
    private static GameCollectionManager sSelf;
    protected static string SchemaCollection = "PuzzleCollection";

    public static GameCollectionManager Instance
    {
        get
        {
            if (sSelf == null)
            {
                sSelf = new GameCollectionManager();
                sSelf.Init();
            }
            return sSelf;
        }
    }

    public Dictionary<int, GameDataManager.IDataWrapper> Collections;

    protected void Init()
    {
        GameDataManager.Instance.AddDataMap<GDEPuzzleCollectionData, GameDataPuzzleCollection>(SchemaCollection);
        Collections = GameDataManager.Instance.GetDataMap(SchemaCollection);
    }

    /// <summary>
    /// Direct indexing means an id absent from the schema throws KeyNotFoundException instead of
    /// returning null.
    /// </summary>
    public GameDataPuzzleCollection GetCollection(int id)
    {
        return Collections[id] as GameDataPuzzleCollection;
    }
}
