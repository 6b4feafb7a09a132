/*
 * On Awake it wires the Button on this object to send its serialized node value to
 * UIPuzzlePallete.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIPalleteElement : MonoBehaviour
{
    [SerializeField]
    private PuzzleNodeInstance.NodeValue Value;
    // Use this for initialization
    void Awake()
    {
        var btn = GetComponent<Button>();
        btn.onClick.AddListener(() =>
            {
                // The search starts at the parent, so a palette on this object is skipped; it runs
                // at every click rather than once.
                UIPuzzlePallete pallete = transform.parent.GetComponentInParent<UIPuzzlePallete>();
                pallete.OnColorPicked(Value);
            });
    }
}
