/*
 * Declares game events passed through the framework's event system, mostly empty signals, plus one
 * carrying a flying object's animation settings, and a tab that opens or closes the right column.
 * The tab listens to its own Toggle. While the screen is locked it forces itself off. Otherwise it
 * plays a sound, sets the column from the state of the whole toggle group, and shows its arrow
 * only while it is on.
 */
using UnityEngine;
using UnityEngine.UI;
using CitrusFramework;
using DG.Tweening;

public class ResourceUpdateEvent : CitrusGameEvent
{

}

public class HiliteDiamondEvent : CitrusGameEvent
{

}

public class PlayMapGiftGainingEvent : CitrusGameEvent
{
    public GameObject flyingObject;
    public int targetId;
    public float duration;
    public int count;
    public float jump;
    public Ease easeType;
    public bool isVertical;
    public PlayMapGiftGainingEvent(GameObject o, int id, float d, int c, float j, Ease t = Ease.OutQuad, bool isVert = false)
    {
        flyingObject = o;
        targetId = id;
        duration = d;
        count = c;
        jump = j;
        easeType = t;
        isVertical = isVert;
    }
}

public class RestoreLifePostCloseEvent : CitrusGameEvent
{

}

public class AdRestoreLifeFinishEvent : CitrusGameEvent
{

}

public class RightColumnHideEvent : CitrusGameEvent
{

}


public class UIRightColumeTab : MonoBehaviour
{
    [SerializeField]
    private UIRightColume Colume;

    public GameObject Arrow;

    public AudioClip clip;

    private ToggleGroup TGroup;

    private void Awake()
    {
        GetComponent<Toggle>().onValueChanged.AddListener(OnValueChange);
        TGroup = GetComponentInParent<ToggleGroup>();

    }

    // Use this for initialization
    private void Start()
    {
    }

    // Update is called once per frame
    private void Update()
    {
    }

    private void OnValueChange(bool val)
    {
        if (GameMenuMain.Instance.bLockScreen)
        {
            // Setting isOn re-enters this handler with false; the lock is still set, so that call
            // simply returns again.
            GetComponent<Toggle>().isOn = false;
            return;
        }

        GameSoundManager.Instance.Play(clip, 0.1f, true, GameSoundManager.SFXPriority.Kickable, GameSoundManager.SFXSourceType.Basic);

        // The column's state comes from the whole group rather than from val, so it stays open
        // while any tab in the group is still on.
        if (TGroup.AnyTogglesOn())
        {
            Colume.Play(true);
        }
        else
        {
            Colume.Play(false);
        }

        Arrow.SetActive(GetComponent<Toggle>().isOn);
    }

}
