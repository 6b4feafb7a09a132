using UnityEngine;
using UnityEngine.UI;
using CitrusFramework;

/// <summary>
/// Item cell: the item's icon, optionally a count below it, and a help button.
/// </summary>
public class UIItem : UIObject
{
    [SerializeField] Button helpBtn;

    /// <summary>
    /// bShowCount shows how many of the item the player holds.
    /// </summary>
    public void SetItem(int id, bool bShowCount)
    {
        SetItem(id, UserItemManager.Instance.GetCount(id), bShowCount);
    }

    /// <summary>
    /// bShowCount shows the given count.
    /// </summary>
    public void SetItem(int id, int count, bool bShowCount)
    {
        SetUIObject(id, GameItemManager.Instance.GetItemSprite(id), null);
        SetBottomText(bShowCount ? count.ToString() : null);
    }

    /// <summary>
    /// The callback gets this cell's transform; earlier listeners are removed.
    /// </summary>
    public void SetHelpBtn(Callback<Transform> helpClick)
    {
        if (helpBtn == null)
            return;
        helpBtn.onClick.RemoveAllListeners();
        if (helpClick != null)
            helpBtn.onClick.AddListener(() => { helpClick(transform); });
    }
}
