using UnityEngine;
using System.Collections.Generic;
using CitrusFramework;

/// <summary>
/// The quest board: the quests on offer, the one shown in detail, and handing quests in or giving
/// them up.
/// </summary>
public class GameQuestMain : MonoBehaviour
{
    //! Quests on offer, set on the board
    public List<Quest> Quests = new List<Quest>();
    public UIQuestDetail QuestDetail;

    private static GameQuestMain mSelf;
    public static GameQuestMain Instance
    {
        get
        {
            if (mSelf == null)
            {
                mSelf = GameObject.FindObjectOfType<GameQuestMain>();
            }
            return mSelf;
        }
    }

    void Awake()
    {
        mSelf = this;
        UIQuest[] tiles = GetComponentsInChildren<UIQuest>();
        for (int i = 0; i < tiles.Length; i++)
            tiles[i].SetLogicQuest(Quests[i]);
    }

    public void SetQuestDetail(Quest q)
    {
        if (QuestDetail != null)
            QuestDetail.Set(q);
    }

    /// <summary>
    /// Takes the quest's items and gives its Bonus in gold; refused (false) unless every item is
    /// held in its count.
    /// </summary>
    public bool SubmitQuest(Quest q)
    {
        if (q == null || !Quests.Contains(q))
            return false;

        for (int i = 0; i < q.Source.Count; i++)
        {
            if (!UserItemManager.Instance.HasEnoughItem(q.Source[i], q.SourceCount[i]))
                return false;
        }
        for (int i = 0; i < q.Source.Count; i++)
        {
            UserItemManager.Instance.TryRemoveItem(q.Source[i], q.SourceCount[i]);
        }
        UserItemManager.Instance.AddItem(UserItemManager.goldId, q.Bonus);
        CitrusEventManager.instance.Raise(new ResourceUpdateEvent());

        RemoveQuest(q);
        return true;
    }

    public void GiveUpQuest(Quest q)
    {
        if (q == null || !Quests.Contains(q))
            return;
        RemoveQuest(q);
    }

    /// <summary>
    /// The detail moves on to the first quest left.
    /// </summary>
    void RemoveQuest(Quest q)
    {
        Quests.Remove(q);
        if (Quests.Count > 0)
            SetQuestDetail(Quests[0]);
    }
}
