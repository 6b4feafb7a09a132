/*
 * Drives a challenge-mode menu screen. Awake enables only the first two type buttons, fills the
 * pet grid with characters whose ids run from 1 upward, wires every slot to its handler, shows
 * challenge 1 and then hides the pet and quest panels. Clicking a type compares its unlock score
 * with the user's challenge score before refreshing the details. Picking a pet toggles its id in
 * selectedPetIds, up to CanSelectPetNum ids, and redraws the selected slots in pick order.
 * RefreshTypeDetail fills or spawns the quest grid entries, and RefreshQuestView then switches
 * what each of those entries shows.
 */
using UnityEngine;
using UnityEngine.UI;
using CitrusFramework;
using System.Collections.Generic;

public class GameChallengeMain : MonoBehaviour
{
    /// <summary>
    /// Largest number of ids selectedPetIds may hold; once it is full, TryToSelectPet refuses any
    /// new pick.
    /// </summary>
    public const int CanSelectPetNum = 3;

    static GameChallengeMain sSelf;
    /// <summary>
    /// Finds the scene's component on first access and caches it; returns null when none exists,
    /// and searches again once the cached object has been destroyed, since Unity's null check
    /// treats it as null.
    /// </summary>
    public static GameChallengeMain Instance
    {
        get
        {
            if (sSelf == null)
            {
                sSelf = FindObjectOfType<GameChallengeMain>();
            }

            return sSelf;
        }
    }

    public Transform typeBtnsGrid;
    public UICharacter boss;
    public Transform typeName;
    public Transform bossName;
    public Transform bossInfo;
    public Transform stepsLimit;
    public Transform typeEffect;

    /// <summary>
    /// Slot views filled from selectedPetIds in pick order; Awake makes each one open the pet
    /// selection panel when clicked.
    /// </summary>
    public List<UICharacter> selectedPets = new List<UICharacter>();
    /// <summary>
    /// Picked ids in selection order; never holds duplicates, because picking an id already present
    /// removes it.
    /// </summary>
    private List<int> selectedPetIds = new List<int>();

    public Transform leftChagllengeTime;

    public Transform selectedPetView;
    public Transform allPetsGrid;

    public Transform questView;
    public Transform questsGrid;

    public void GoToMainMenu()
    {
        UILoadLevelManager.LoadMainMenu(true, null);   
    }

    public void GoToSelectPetView()
    {
        selectedPetView.gameObject.SetActive(true);
    }

    public void GoToQuestView()
    {
        questView.gameObject.SetActive(true);
    }

    public void GoToRankingView()
    { }

    /// <summary>
    /// Only hides the panels; GoToSelectPetView and GoToQuestView show them again.
    /// </summary>
    private void HiddenViews()
    {
        selectedPetView.gameObject.SetActive(false);
        questView.gameObject.SetActive(false);
    }

	void Awake()
    {
        for (int i = 0; i < typeBtnsGrid.childCount; ++i)
        {
            Transform t = typeBtnsGrid.GetChild(i);

            Button b = t.GetComponent<Button>();

            // Only buttons 0 and 1 take clicks; the rest stay visible but disabled.
            b.enabled = i < 2;
        }

        for (int i = 0; i < allPetsGrid.childCount; ++i)
        {
            UICharacter uic = allPetsGrid.GetChild(i).GetComponent<UICharacter>(); 
            // Grid child i shows character id i + 1, so a grid of five children shows ids 1 to 5.
            uic.SetCharacter(i + 1, true);
            uic.SetSelfButton(SelectPet);
        }

        for (int i = 0; i < selectedPets.Count; ++i)
            selectedPets[i].SetSelfButton(GoToSelectPetView);

        // RefreshTypeDetail runs first, so the quest entries it creates are also reached by
        // RefreshQuestView.
        RefreshTypeDetail(1);
        RefreshQuestView(1);

        HiddenViews();
	}
	
	void Update()
    { }

    public void OnTypeClick(int id)
    {
        // Unlock is a challenge score threshold; with unlock 300 and a score of 250 the popup
        // appears and the details stay on the previous challenge.
        int unlock = GameChallengeManager.Instance.GetChallenge(id).Unlock;

        if (unlock <= UserStatusManager.Instance.GetChallengeScore())
            RefreshTypeDetail(id);
        else
            UIPopupPanel.Show("Please unlock level " + unlock + ".");

    }

    public void SelectPet(UIObject o, Button btn)
    {
        UICharacter uic = o as UICharacter;

        // When the list is full and the id is new, nothing changes and no message is shown.
        if (TryToSelectPet(uic.Id))
        {
            // The check mark follows the list after the toggle: it is shown after an add and
            // hidden after a removal.
            uic.ShowCheckPic(selectedPetIds.Contains(uic.Id));

            RefreshSelectPets();
        }
    }

    /// <summary>
    /// Removes the id if present, adds it if there is room, and returns false only when a new id
    /// meets a full list.
    /// </summary>
    bool TryToSelectPet(int id)
    {
        if (selectedPetIds.Contains(id))
            selectedPetIds.Remove(id);
        else if (selectedPetIds.Count < CanSelectPetNum)
            selectedPetIds.Add(id);
        else
            return false;

        return true;
    }
    
    /// <summary>
    /// Writes the name, step limit and promote texts, then gives each PetId entry a quest item. It
    /// reuses existing grid children and loads "Menu/ChallengeQuest" when the grid runs short; for
    /// example, 2 ids with 4 children activates children 0 and 1 and hides 2 and 3.
    /// </summary>
    void RefreshTypeDetail(int id)
    {
        GameDataChallenge gdc = GameChallengeManager.Instance.GetChallenge(id);

        UIUtility.SetText(typeName, gdc.Name);
        UIUtility.SetText(stepsLimit, gdc.Limit, false);
        UIUtility.SetText(typeEffect, gdc.Promote, false);
        
        for (int i = 0; i < gdc.PetId.Count; ++i)
        {
            if (i < questsGrid.childCount)
            {
                Transform t = questsGrid.GetChild(i);
                UIChallengeQuest uicq = t.GetComponent<UIChallengeQuest>();

                uicq.SetChallengeQuest(gdc.PetId[i]);
                t.gameObject.SetActive(true);
            }
            else
            {
                GameObject go = GameAssetManager.LoadUIGameObject("Menu/ChallengeQuest", false);
                UIChallengeQuest uicq = go.GetComponent<UIChallengeQuest>();

                uicq.SetChallengeQuest(gdc.PetId[i]);

                // New entries are parented to the grid with their scale reset to one so they match
                // the reused entries.
                uicq.transform.SetParent(questsGrid);
                uicq.transform.localScale = Vector3.one;
            }
        }

        // Surplus children are hidden rather than destroyed, so a later challenge with more ids
        // can reuse them.
        for (int i = gdc.PetId.Count; i < questsGrid.childCount; ++i)
        {
            questsGrid.GetChild(i).gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Slot i shows the i-th picked id; slots past the pick count get id -1 and empty text. The
    /// promote percentage is read through the slot's Id after SetCharacter has run.
    /// </summary>
    void RefreshSelectPets()
    {
        for (int i = 0; i < selectedPets.Count; ++i)
        {
            if (i < selectedPetIds.Count)
            {
                selectedPets[i].SetCharacter(selectedPetIds[i], true);
                selectedPets[i].SetBottomText("Promote score " + GameSkillManager.Instance.LoadAlly(selectedPets[i].Id).Promote + "%");
            }
            else
            {
                selectedPets[i].SetCharacter(-1, true);
                selectedPets[i].SetBottomText(string.Empty);
            }
        }
    }

    /// <summary>
    /// Passes the quest type to every child of the grid, hidden ones included.
    /// </summary>
    public void RefreshQuestView(int questType)
    {
        for (int i = 0; i < questsGrid.childCount; ++i)
        {
            Transform t = questsGrid.GetChild(i);
            UIChallengeQuest uicq = t.GetComponent<UIChallengeQuest>();

            uicq.ShowQuest(questType);
        }
    }

    public void StartChallengeGame()
    {
        UILoadLevelManager.LoadLevle(null, true);
    }
}
