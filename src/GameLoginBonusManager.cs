/*
 * Lazily builds a single shared manager that registers the "Bonus" schema with GameDataManager as
 * GameDataLoginBonus wrappers. It then caches that schema's int-keyed wrapper map in BonusDic for
 * callers to read.
 */
using System.Collections.Generic;

public class GameLoginBonusManager
{
    private static GameLoginBonusManager sSelf;

    public static GameLoginBonusManager Instance
    {
        get
        {
            if (sSelf == null)
            {
                sSelf = new GameLoginBonusManager();
                // Init runs only when the instance is first created, and it registers the schema
                // before GetDataMap fetches that same schema's map.
                sSelf.Init();
            }

            return sSelf;
        }
    }

    private void Init()
    {
        GameDataManager.Instance.AddDataMap<GameDataEditor.GDEBonusData, GameDataLoginBonus>(
            SchemaLoginBonus);

        BonusDic = GameDataManager.Instance.GetDataMap(SchemaLoginBonus);
    }

    private static string SchemaLoginBonus = "Bonus";

    public Dictionary<int, GameDataManager.IDataWrapper> BonusDic;
}
