using UnityEngine;
using UnityEngine.UI;
using CitrusFramework;

/// <summary>
/// Ultimate skill icon of the pet: its icon and a bar filled with the ally's skill charge. Hidden at
/// level end by CharaUIEvent, shown again by InitWithId.
/// </summary>
public class UIAllyCD : MonoBehaviour
{
    /// <summary>
    /// Hides the character table at the end of a level.
    /// </summary>
    public class CharaUIEvent : CitrusGameEvent
    {
    }

    [SerializeField] GameObject group;
    [SerializeField] Image icon;
    [SerializeField] Image bar;


    // Subscribed for the object's life, so a hidden table still hears the event.
    void Awake()
    {
        CitrusEventManager.instance.AddListener<CharaUIEvent>(OnCharaUIEvent, false);
    }

    void OnDestroy()
    {
        CitrusEventManager.instance.RemoveListener<CharaUIEvent>(OnCharaUIEvent);
    }

    public void InitWithId(int allyId)
    {
        int skinItemId = GameSkillManager.Instance.GetSkinItemId(allyId);
        if (icon != null && skinItemId >= 0)
            icon.sprite = GameItemManager.Instance.GetItemSprite(skinItemId);
        if (bar != null)
            bar.fillAmount = 0f;
        if (group != null)
            group.SetActive(true);
    }

    void Update()
    {
        // The scene or the ally can be missing between levels; the bar then keeps its value.
        PuzzleSceneInstance scene = GameMain.Instance.GetScene(0);
        if (scene == null || bar == null)
            return;
        PuzzleMonster ally = scene.GetAlly(0);
        if (ally != null)
            bar.fillAmount = ally.GetSkillChargeRate();
    }

    void OnCharaUIEvent(CharaUIEvent e)
    {
        if (group != null)
            group.SetActive(false);
    }
}
