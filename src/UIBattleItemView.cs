using UnityEngine;
using UnityEngine.UI;
using CitrusFramework;
using I2.Loc;

/// <summary>
/// Battle item page, opened when an item runs out: the item, its count and a pack to buy with
/// diamonds. Buying raises UpdateBattleItemEvent; closing raises BattleItemViewCloseEvent, so the
/// item's button can start a pick at once.
/// </summary>
public class UIBattleItemView : UIMoveAnimationView
{
    [SerializeField] Image icon;
    [SerializeField] Text desc;
    [SerializeField] Text count;
    [SerializeField] Text price;
    // A purchase gives packCount items for diamondPrice diamonds.
    [SerializeField] int packCount = 3;
    [SerializeField] int diamondPrice = 10;

    private int mItemId = -1;

    public void UpdateInformation(int itemId)
    {
        mItemId = itemId;
        GameDataItem item = GameItemManager.Instance.GetItem(itemId);
        if (icon != null)
            icon.sprite = GameItemManager.Instance.GetItemSprite(itemId);
        if (desc != null && item != null)
            desc.text = ScriptLocalization.Get(item.Desc);
        if (price != null)
            price.text = diamondPrice.ToString();
        UpdateCount();
    }

    void UpdateCount()
    {
        if (count != null)
            count.text = UserItemManager.Instance.GetCount(mItemId).ToString();
    }

    public void Buy()
    {
        if (!UserItemManager.Instance.TryRemoveItem(UserItemManager.diamondId, diamondPrice))
        {
            UserStatusManager.currentDiamondStatus = UserStatusManager.DiamondStatus.buy_items;
            CitrusEventManager.instance.Raise(new ShowDiamondEvent(false));
            return;
        }

        UserItemManager.Instance.AddItem(mItemId, packCount);
        CitrusEventManager.instance.Raise(new ResourceUpdateEvent());
        CitrusEventManager.instance.Raise(new UpdateBattleItemEvent(mItemId));
        Singleton<NetworkHost>.Instance.UploadAllUserData(false);
        UpdateCount();
        Close();
    }

    public override void Close()
    {
        base.Close();
        CitrusEventManager.instance.Raise(new BattleItemViewCloseEvent(mItemId));
    }
}
