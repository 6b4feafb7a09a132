/*
 * Wraps one GDEBonusData record read-only, exposing its id, its type and its reward content id and
 * reward count lists for login bonus lookups.
 */
using GameDataEditor;

using System;
using System.Collections.Generic;

public class GameDataLoginBonus : GDEDataWrapper<GDEBonusData>
{
    public GameDataLoginBonus()
    {
    }

    public override int Id
    {
        get
        {
            return mGDEData.id;
        }
    }

    public int Type
    {
        get
        {
            return mGDEData.type;
        }
    }

    public List<int> RewardIds
    {
        get
        {
            return mGDEData.reward_content_id;
        }
    }

    public List<int> RewardCounts
    {
        get
        {
            return mGDEData.reward_num;
        }
    }
}
