using UnityEngine;
using I2.Loc;

/// <summary>
/// Pet cell: the pet's icon, optionally its name, and a check mark. Id -1 is an empty slot.
/// </summary>
public class UICharacter : UIObject
{
    [SerializeField] GameObject checkPic;
    [SerializeField] Sprite emptySprite;

    /// <summary>
    /// bShowName shows the pet's localized name above the icon.
    /// </summary>
    public void SetCharacter(int id, bool bShowName)
    {
        if (id < 0)
        {
            SetUIObject(-1, emptySprite, null);
            ShowCheckPic(false);
            return;
        }

        GameDataCharacterAlly ally = GameSkillManager.Instance.LoadAlly(id);
        int skinItemId = GameSkillManager.Instance.GetSkinItemId(id);
        Sprite sprite = skinItemId >= 0 ? GameItemManager.Instance.GetItemSprite(skinItemId) : emptySprite;
        SetUIObject(id, sprite, bShowName && ally != null ? ScriptLocalization.Get(ally.Name) : null);
    }

    public void ShowCheckPic(bool bShow)
    {
        if (checkPic != null)
            checkPic.SetActive(bShow);
    }
}
