/*
 * Loads the Comic schema through GameDataManager when Instance is first read, and looks up comics
 * either by id or by a level and location pair.
 */
using UnityEngine;
using System.Collections.Generic;
using GameDataEditor;

public class GameComicManager
{

    public Dictionary<int, GameDataManager.IDataWrapper> ComicDic;

    private static GameComicManager sSelf;
    private static string SchemaComic = "Comic";
    public static GameComicManager Instance
    {
        get
        {
            if (sSelf == null)
            {
                sSelf = new GameComicManager();
                sSelf.Init();
            }
            return sSelf;
        }
    }
    
    private void Init()
    {
        GameDataManager.Instance.AddDataMap<GDEComicData, GameDataComic>(SchemaComic);
        ComicDic = GameDataManager.Instance.GetDataMap(SchemaComic);
    }
    
    /// <summary>
    /// Unlike the getters in the other managers, a missing id returns null instead of throwing.
    /// </summary>
    public GameDataComic GetComicById(int id)
    {
        if (ComicDic.ContainsKey(id))
            return ComicDic[id] as GameDataComic;
        return null;
    }

    /// <summary>
    /// This is a linear scan over every comic. It returns the first match in dictionary enumeration
    /// order, or null when none matches.
    /// </summary>
    public GameDataComic GetComicByLevelAndLocation(int level, string location)
    {
        foreach (var item in ComicDic)
        {
            var comic = item.Value as GameDataComic;
            if (comic.Level == level && comic.Location == location)
                return comic;
        }
        return null;
    }
}
