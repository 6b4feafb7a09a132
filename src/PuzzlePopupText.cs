/*
 * Pops up a score text. Only the score type is shown; it is prefixed with "+", placed on the given
 * layer, moved up 100 local units over 0.9 seconds, and unloaded through GameMain when the time
 * runs out.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class PuzzlePopupText : MonoBehaviourEx
{
    private static Vector3 Step1 = new Vector3(0, 100, 0);

    public enum PopupType
    {
        None,
        PT_Score,
        PT_Text,
    }

    void Awake()
    {
    }

    public void ShowPopupText(string s, Vector3 position, Transform layer, PopupType pt)
    {
        // PT_Text and None show nothing.
        if (pt == PopupType.PT_Score)
            ShowAddScore(s, position, layer);
    }

    private void ShowAddScore(string number, Vector3 position, Transform layer)
    {
        string ss = "+" + number;
        ShowText(ss, position, layer);
    }

    private void ShowText(string s, Vector3 position, Transform layer)
    {
        GetComponent<Text>().text = s;
        transform.SetParent(layer);
        transform.position = position + Vector3.up * 0.1f;
        transform.localScale = Vector3.one;


        transform.DOLocalMove(Step1, .9f).SetRelative();
        // The timer runs on GameMain and matches the tween's length, so the text is unloaded as
        // its movement ends.
        CitrusFramework.UnityTimer.Start(GameMain.Instance, 0.9f, () => { HideText(); });
    }

    public void HideText()
    {
        GameMain.UnloadObject(gameObject);
    }
}
