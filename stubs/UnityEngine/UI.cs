// Stand-in for the Unity engine: UnityEngine.UI components (state only; nothing is drawn).
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public abstract class Graphic : UIBehaviour
    {
        public virtual Color color { get; set; } = Color.white;
        public RectTransform rectTransform { get { return transform as RectTransform; } }
        public virtual void SetNativeSize() { }
    }

    public abstract class MaskableGraphic : Graphic { }

    public class Text : MaskableGraphic
    {
        public virtual string text { get; set; } = "";
        public Font font { get; set; }
        public int fontSize { get; set; } = 14;
        public float lineSpacing { get; set; } = 1f;
        // Rough layout: half the font size per character.
        public virtual float preferredWidth { get { return (text ?? "").Length * fontSize * 0.5f; } }
    }

    public class Image : MaskableGraphic
    {
        public Sprite sprite { get; set; }
        public float fillAmount { get { return fill; } set { fill = Mathf.Clamp01(value); } }
        float fill = 1f;
        public override void SetNativeSize()
        {
            // Uses the sprite rect size as it is, unlike Unity, which also divides it by the
            // image's pixels-per-unit ratio.
            if (sprite != null && rectTransform != null) rectTransform.sizeDelta = new Vector2(sprite.rect.width, sprite.rect.height);
        }
    }

    public class RawImage : MaskableGraphic
    {
        public Texture texture { get; set; }
        public override void SetNativeSize()
        {
            if (texture != null && rectTransform != null) rectTransform.sizeDelta = new Vector2(texture.width, texture.height);
        }
    }

    public abstract class BaseMeshEffect : UIBehaviour { }

    public class Shadow : BaseMeshEffect
    {
        public Color effectColor { get; set; } = new Color(0, 0, 0, 0.5f);
    }

    public class Outline : Shadow { }

    public class Selectable : UIBehaviour
    {
        public bool interactable { get; set; } = true;
        public Graphic targetGraphic { get; set; }
        public Image image { get { return targetGraphic as Image; } set { targetGraphic = value; } }
        public virtual void Select() { }
    }

    /// <summary>
    /// This class handles no pointer events, unlike Unity's Button, which invokes onClick when
    /// clicked; here onClick runs only when a caller invokes it.
    /// </summary>
    public class Button : Selectable
    {
        [Serializable] public class ButtonClickedEvent : UnityEvent { }
        ButtonClickedEvent click = new ButtonClickedEvent();
        public ButtonClickedEvent onClick { get { return click; } set { click = value; } }
    }

    public class Toggle : Selectable
    {
        [Serializable] public class ToggleEvent : UnityEvent<bool> { }
        public ToggleEvent onValueChanged = new ToggleEvent();
        ToggleGroup groupField;
        bool on;

        public ToggleGroup group
        {
            get { return groupField; }
            set { groupField?.toggles.Remove(this); groupField = value; if (value != null && !value.toggles.Contains(this)) value.toggles.Add(this); }
        }

        // Turning one on turns the rest of its group off; listeners hear each change.
        public bool isOn
        {
            get { return on; }
            set
            {
                if (on == value) return;
                on = value;
                if (value && groupField != null) groupField.NotifyToggleOn(this);
                onValueChanged.Invoke(on);
            }
        }

        internal override void OnCloned(Component source)
        {
            base.OnCloned(source);
            // groupField was copied (and remapped if the group was cloned too); register with it.
            var g = groupField;
            groupField = null;
            group = g;
        }
    }

    public class ToggleGroup : UIBehaviour
    {
        internal readonly List<Toggle> toggles = new List<Toggle>();
        public bool AnyTogglesOn() { foreach (var t in toggles) if (t != null && t.isOn) return true; return false; }
        public void NotifyToggleOn(Toggle t)
        {
            // There is no membership check, so a toggle outside the group still turns every member
            // off, unlike Unity, which throws an ArgumentException for such a toggle.
            foreach (var other in toggles.ToArray()) if (other != t && other != null) other.isOn = false;
        }
    }

    public class InputField : Selectable
    {
        string value = "";
        public string text { get { return value; } set { this.value = value ?? ""; } }
    }

    public abstract class LayoutGroup : UIBehaviour { }

    public class GridLayoutGroup : LayoutGroup
    {
        public Vector2 cellSize { get; set; } = new Vector2(100, 100);
        public int constraintCount { get; set; } = 2;
    }

    public class GraphicRaycaster : BaseRaycaster
    {
    }

}
