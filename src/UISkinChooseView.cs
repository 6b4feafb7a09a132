using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using CitrusFramework;

/// <summary>
/// Picks the pet skin for the next try of the level. Card i shows pet i + 1; only owned pets can
/// be chosen.
/// </summary>
public class UISkinChooseView : UIMoveAnimationView
{
    [SerializeField] List<UICharacter> cards;
    [SerializeField] Text petName;

    private int mSelection = 1;
    private bool mFree;

    /// <summary>
    /// selection is the pet id marked first; bFree makes the chosen skin cost nothing.
    /// </summary>
    public void ShowWithSelection(int selection, bool bFree)
    {
        mFree = bFree;
        for (int i = 0; cards != null && i < cards.Count; i++)
        {
            cards[i].SetCharacter(i + 1, false);
            cards[i].SetSelfButton(Select);
        }
        Select(selection);
        Show();
    }

    public void Select(int allyId)
    {
        mSelection = allyId;
        for (int i = 0; cards != null && i < cards.Count; i++)
            cards[i].ShowCheckPic(cards[i].Id == allyId);
        GameDataCharacterAlly ally = GameSkillManager.Instance.LoadAlly(allyId);
        if (petName != null && ally != null)
            petName.text = I2.Loc.ScriptLocalization.Get(ally.Name);
    }

    /// <summary>
    /// The skin is used from the next level start; GameMain charges it then.
    /// </summary>
    public void Confirm()
    {
        GameDataCharacterAlly ally = GameSkillManager.Instance.LoadAlly(mSelection);
        if (ally == null)
            return;
        // A locked pet is bought with its gold cost, or lent for free after the free-skin video.
        if (!mFree && !GameSkillManager.Instance.AllyAvailable(mSelection))
        {
            if (!UserItemManager.Instance.TryRemoveItem(UserItemManager.goldId, ally.Cost))
            {
                CitrusEventManager.instance.Raise(new ShowMessageEvent(ally.Warning));
                return;
            }
            GameSkillManager.Instance.GrantSkinForChar(mSelection);
            Singleton<BIUtility>.Instance.PurchaseCharacter(ally.Cost, mSelection);
            CitrusEventManager.instance.Raise(new ResourceUpdateEvent());
        }

        GameLevelManager.Instance.PetPrefeb = ally.Info;
        GameLevelManager.Instance.FreeSkin = mFree;
        GameMain.Instance.UseSkin();
        Close();
    }
}
