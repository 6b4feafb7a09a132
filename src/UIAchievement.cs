using UnityEngine;
using CitrusFramework;
using I2.Loc;

/// <summary>
/// Achievement list: one row per achievement with its name (I2 key "Achievement_{id}") and the
/// player's progress (-1, a daily one not started today, shows 0).
/// </summary>
public class UIAchievement : UIMoveAnimationView
{
    [SerializeField] Transform grid;
    [SerializeField] UIObject rowPrefab;

    void OnEnable()
    {
        CitrusEventManager.instance.AddListener<AchievementUpdateEvent>(OnAchievementUpdateEvent, false);
    }

    void OnDisable()
    {
        CitrusEventManager.instance.RemoveListener<AchievementUpdateEvent>(OnAchievementUpdateEvent);
    }

    public override void Show()
    {
        UpdateRows();
        ResetGrid();
        base.Show();
    }

    public override void Close()
    {
        base.Close();
        CitrusEventManager.instance.Raise(new AchievementCloseEvent());
    }

    void OnAchievementUpdateEvent(AchievementUpdateEvent e)
    {
        UpdateRows();
    }

    /// <summary>
    /// Ids run 0..N-1, the index into the player's achievement list.
    /// </summary>
    void UpdateRows()
    {
        var achievements = GameAchievementManager.Instance.AchievementDic;
        var states = UserStatusManager.Instance.GetAchievements();
        for (int i = 0; i < achievements.Count; i++)
        {
            UIObject row;
            if (i < grid.childCount)
            {
                row = grid.GetChild(i).GetComponent<UIObject>();
            }
            else
            {
                row = Instantiate(rowPrefab);
                TransformUtility.SetParent(row.transform, grid, false);
            }
            int state = i < states.Count ? states[i] : 0;
            row.SetTopText(ScriptLocalization.Get("Achievement_" + i));
            row.SetBottomText(Mathf.Max(0, state).ToString());
        }
    }
}
