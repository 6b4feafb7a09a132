/*
 * Popup that shows the map reward tied to the player's cleared level. Show looks the level up in
 * GameMapRewardManager and only opens the view when an entry exists. The first reward item picks
 * the layout. If it is a machine skin, the skin group shows the ally's name and splits that ally's
 * pieces into gained and not gained. Otherwise the item group lists every reward item with its
 * count. Closing raises MapRewardCollectEvent after the base close.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class UIMapReward : UIMoveAnimationView
{
    public Text desc;
    public GameObject skinGroup;
    public Text gainText;
    public Text notGainText;
    public Text charName;
    public GameObject itemGroup;
    public Text itemText;

    private int levelId;
    private GameDataMapReward mapReward;

    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
    }

    public override void Show()
    {
        levelId = UserStatusManager.Instance.GetClearedLevel();

        // With no reward entry for the cleared level, base.Show is never called, so the view stays
        // hidden and no overlay event is raised.
        if (GameMapRewardManager.Instance.MapRewardDic.ContainsKey(levelId))
        {
            base.Show();

            mapReward = GameMapRewardManager.Instance.MapRewardDic[levelId] as GameDataMapReward;
            desc.text = mapReward.mapReward.Desc;

            bool bSkin = false;
            // Only the first content item decides between skin and item layout; empty content
            // falls through to the item layout with an empty text.
            if (mapReward.mapReward.Content.Count > 0)
            {
                var itemData = GameItemManager.Instance.GetItem(mapReward.mapReward.Content[0]);
                bSkin = (itemData.Type == (int)GameItem.Type.MachineSkin);
            }

            skinGroup.SetActive(bSkin);
            itemGroup.SetActive(!bSkin);

            if (bSkin)
            {
                // The skin item's Value field is used as the ally id passed to LoadAlly.
                var allyID = GameItemManager.Instance.GetItem(mapReward.mapReward.Content[0]).Value;
                var ally = GameSkillManager.Instance.LoadAlly(allyID);

                charName.text = ally.Name;

                var pieceIds = ally.PieceId;
                var rewardIds = mapReward.mapReward.Content;
                var gain = string.Empty;
                var not_gain = string.Empty;

                for (int p = 0; p < pieceIds.Count; p++)
                {
                    // A piece counts as gained if the player already owns one or this reward
                    // contains it. Example: pieces [a, b, c], a owned, reward [c] gives gain "a c
                    // " and not gain "b ".
                    bool bGain = (UserItemManager.Instance.GetCount(pieceIds[p]) >= 1) || (rewardIds.Contains(pieceIds[p]));
                    if (bGain)
                    {
                        gain += GameItemManager.Instance.GetItem(pieceIds[p]).Desc + " ";
                    }
                    else
                    {
                        not_gain += GameItemManager.Instance.GetItem(pieceIds[p]).Desc + " ";
                    }
                }

                gainText.text = gain;
                notGainText.text = not_gain;

            }
            else
            {
                string itemsText = string.Empty;
                for (int i = 0; i < mapReward.mapReward.Content.Count; i++)
                {
                    // Count is read at the same index as Content, so it needs at least as many
                    // entries. Each item adds text like "Desc Count:3;".
                    itemsText += GameItemManager.Instance.GetItem(mapReward.mapReward.Content[i]).Desc + " " + "Count:" + mapReward.mapReward.Count[i].ToString() + ";";
                }
                itemText.text = itemsText;
            }
        }
    }

    public override void Close()
    {
        base.Close();
        // The collect event is raised on every close, after the base close has started its tweens.
        CitrusFramework.CitrusEventManager.instance.Raise(new MapRewardCollectEvent());
    }
}
