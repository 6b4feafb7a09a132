/*
 * Shows or hides a top information panel in response to UITopInfoEvent. The listener is added in
 * Awake and removed in OnDestroy, so the panel still reacts while it is inactive. That is how it
 * can be switched on.
 */
using UnityEngine;
using CitrusFramework;
using UnityEngine.UI;

public class UIGameTopInfo : MonoBehaviour {

    [SerializeField]
    GameObject InfoObj;
    [SerializeField]
    Text TitleText;
    [SerializeField]
    Text ContentText;


    public class UITopInfoEvent : CitrusGameEvent
    {
        public enum Type {
            None = -1,
            ItemSingle,
            ItemH,
            ItemV,
            ItemAll,
            SkillBomb,
            SkillCombo,
            SkillShuffle,
            SkillPaint1,
            SkillPaint2,
            Count
        }
        public Type InfoType;
        public bool Enabling;
        public string InfoText;
        public Sprite Icon;
        public string TitleText;
        /// <summary>
        /// Only enabling is required. Type and Icon are stored, but OnInfoEvent here reads only the
        /// flag, text and title.
        /// </summary>
        public UITopInfoEvent(bool enabling,
            Type type = Type.None,
            string text = null,
            Sprite icon = null,
			string title = null
        )
        {
            InfoType = type;
            Enabling = enabling;
            InfoText = text;
            Icon = icon;
			TitleText = title;
        }
    }

    public void OnInfoEvent(UITopInfoEvent e)
    {
        if (e.Enabling) {
            InfoObj.SetActive(true);
            // InfoText and TitleText are localization keys. Both pass through
            // ScriptLocalization.Get.
            ContentText.text = I2.Loc.ScriptLocalization.Get(e.InfoText);
			TitleText.text = I2.Loc.ScriptLocalization.Get(e.TitleText);
        } else {
            // Hiding leaves the last texts in place. They are overwritten on the next enabling
            // event.
            InfoObj.SetActive(false);
        }
    }

    void Awake()
    {
        CitrusEventManager.instance.AddListener<UITopInfoEvent>(OnInfoEvent);
    }

    void OnDestroy()
    {
        CitrusEventManager.instance.RemoveListener<UITopInfoEvent>(OnInfoEvent);
    }
}
