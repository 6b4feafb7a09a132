/*
 * Right column slide panel. Play(true) activates the shield and restarts tween "1"; Play(false)
 * hides it and restarts tween "2". A hide event or a shield click slides the panel out and
 * switches off every child tab toggle. MoveOutComplete hides all mail views and, on the main menu,
 * resumes post-close processing.
 */
using UnityEngine;
using CitrusFramework;
using DG.Tweening;

public class UIRightColume : MonoBehaviour
{
    public GameObject shield;
    DOTweenAnimation mTween;

    void Awake ()
    {
        mTween = GetComponent<DOTweenAnimation> ();
    }

    void Start () 
    {
    }
    
    void Update ()
    {
    }

    void OnEnable()
    {
        CitrusEventManager.instance.AddListener<RightColumnHideEvent>(OnRightColumnHideEvent, false);
    }

    void OnDisable()
    {
        CitrusEventManager.instance.RemoveListener<RightColumnHideEvent>(OnRightColumnHideEvent);
    }

    void OnRightColumnHideEvent(RightColumnHideEvent e)
    {
        OnShieldClick();
    }

    public void Play(bool forward)
    {
        // The shield's active state serves as the open state, so a call matching the current state
        // does nothing.
        if (forward && !shield.activeSelf)
        {
            shield.SetActive(true);
            mTween.DORestartById("1");
        }
        else if (!forward && shield.activeSelf)
        {
            shield.SetActive(false);
            mTween.DORestartById("2");
        }
    }

    public void MoveOutComplete()
    {
        GameMailMain.Instance.HideAllViews();
        if (UnityScene.GetCurrentScene().CurrentSceneType == UnityScene.SceneType.GameMainMenu)
        {
            GameMenuMain.Instance.StartCoroutine(GameMenuMain.Instance.crProcessWindowPostClose(false));
        }
    }

    public void OnShieldClick()
    {
        Play(false);
        foreach (UIRightColumeTab tab in GetComponentsInChildren<UIRightColumeTab>()) tab.GetComponent<UnityEngine.UI.Toggle>().isOn = false;
    }
}
