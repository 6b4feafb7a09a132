/*
 * Shows a quest button that stays covered by a countdown image until the local clock reaches the
 * quest's canShowTicks, then unlocks it. SetLogicQuest must run before Start, which reads
 * LogicQuest.Bonus. While still hidden, Update checks the time every frame.
 */
using CitrusFramework;
using UnityEngine;
using UnityEngine.UI;

public class UIQuest : MonoBehaviour
{
    public GameObject hiddenPic;

    private Quest LogicQuest;

    private bool isHiddenQuest = true;

    public void SetLogicQuest(Quest q)
    {
        LogicQuest = q;
        isHiddenQuest = true;
        hiddenPic.SetActive(true);
        // Clears handlers left from an earlier quest; a new click handler is added only when this
        // quest unlocks.
        GetComponent<Button>().onClick.RemoveAllListeners();
    }

    void Start()
    {
        UIUtility.SetText(transform, LogicQuest.Bonus.ToString());
    }

    void Update()
    {
        if (isHiddenQuest)
        {
            CheckHiddenQuest();
        }
    }

    private void CheckHiddenQuest()
    {
        var now = System.DateTime.Now;
        if (now.Ticks >= LogicQuest.canShowTicks)
        {
            hiddenPic.SetActive(false);
            isHiddenQuest = false;

            GetComponent<Button>().onClick.AddListener(() =>
            {
                GameQuestMain.Instance.SetQuestDetail(LogicQuest);
            });
            UIUtility.SetText(transform, LogicQuest.Bonus.ToString());

            // Opens the quest detail right away on the unlock frame, without waiting for a click.
            GameQuestMain.Instance.SetQuestDetail(LogicQuest);
        }
        // Also runs on the unlock frame, writing into the now hidden image; the cast truncates, so
        // 25,000,000 ticks (2.5 s) shows as 2.
        System.TimeSpan left = new System.TimeSpan(LogicQuest.canShowTicks - System.DateTime.Now.Ticks);

        UIUtility.SetText(hiddenPic.transform, ((int)left.TotalSeconds).ToString());
    }
}
