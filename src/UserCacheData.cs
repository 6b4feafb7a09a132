/*
 * Persists a map from cache name to highest version number through the UserData read and write
 * hooks, under the UserCache file name.
 */
using UnityEngine;
using System.Collections.Generic;

public class UserCacheData : UserData
{
    private Dictionary<string, int> cacheVersionDic = new Dictionary<string, int>();
    protected string mCacheVersionName = "CacheVersionName";
    public static string SaveName = "UserCache";
    public UserCacheData()
    {
    }
    public override void Read(ES2Reader reader)
    {
        // Without a saved tag the map stays empty, so lookups return -1.
        if (TagExists(mCacheVersionName))
        {
            cacheVersionDic = reader.ReadDictionary<string, int>(TagWithId(mCacheVersionName));
        }
    }
    public override void Write(ES2Writer writer)
    {
        writer.Write<string, int>(cacheVersionDic, TagWithId(mCacheVersionName));
    }
    protected override string GetFileName()
    {
        return SaveName;
    }
    /// <summary>
    /// -1 means no version has been recorded for this name.
    /// </summary>
    public int GetMaxVersionNumber(string name)
    {
        if (cacheVersionDic != null && cacheVersionDic.ContainsKey(name))
        {
            return cacheVersionDic[name];
        }
        return -1;
    }
    /// <summary>
    /// Adds or overwrites the entry; the change lives only in memory until Write runs.
    /// </summary>
    public void SetMaxVersionNumber(string name, int number)
    {
        if (cacheVersionDic.ContainsKey(name))
            cacheVersionDic[name] = number;
        else
        {
            cacheVersionDic.Add(name, number);
        }
    }
}
