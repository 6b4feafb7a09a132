using UnityEngine;
using System.Collections.Generic;
using CitrusFramework;

/// <summary>
/// Fail page shown after a lost level: one hint (0 try a skin, 1 buy five moves, 2 use a battle
/// item), then retry or quit.
/// </summary>
public class UIFailView : UIMoveAnimationView
{
    // One hint object per tip index.
    [SerializeField] List<GameObject> tips;

    public void UpdateUI(int tipIndex)
    {
        for (int i = 0; tips != null && i < tips.Count; i++)
        {
            if (tips[i] != null)
                tips[i].SetActive(i == tipIndex);
        }
    }

    /// <summary>
    /// True until PostClose has hidden the page; GameMain waits on it before a retry.
    /// </summary>
    public bool IsActive()
    {
        return gameObject.activeSelf;
    }

    public void Retry()
    {
        Close();
        GameMain.Instance.StartCoroutine(GameMain.Instance.crRetryLevel());
    }

    public void QuitLevel()
    {
        Close();
        GameMain.Instance.Quit(true);
    }
}
