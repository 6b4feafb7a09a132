using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Quest card of a challenge: the pet it is about and one quest group per quest type (type 1 is
/// the first group).
/// </summary>
public class UIChallengeQuest : MonoBehaviour
{
    [SerializeField] UICharacter pet;
    [SerializeField] List<GameObject> questGroups;

    public void SetChallengeQuest(int petId)
    {
        if (pet != null)
            pet.SetCharacter(petId, true);
    }

    public void ShowQuest(int questType)
    {
        for (int i = 0; questGroups != null && i < questGroups.Count; i++)
            questGroups[i].SetActive(i == questType - 1);
    }
}
