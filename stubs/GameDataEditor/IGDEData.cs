// Stand-in for the Game Data Editor runtime: IGDEData, the interface every generated GDE*Data class implements.
using System.Collections.Generic;

namespace GameDataEditor
{
    public interface IGDEData
    {
        // Fills the object from one row of GDEDataManager.DataDictionary.
        void LoadFromDict(string dataKey, Dictionary<string, object> dict);
    }
}
