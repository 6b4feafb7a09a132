using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Tab button that swaps its image: the selected sprite when clicked, the normal one when another
/// tab is chosen.
/// </summary>
public class UIButtonImagesSwap : MonoBehaviour
{
    [SerializeField] Image image;
    [SerializeField] Sprite normalSprite;
    [SerializeField] Sprite selectedSprite;

    void Awake()
    {
        Button btn = GetComponent<Button>();
        if (btn != null)
            btn.onClick.AddListener(ShowSelectedSprite);
    }

    public void ShowNormalSprite()
    {
        if (image != null)
            image.sprite = normalSprite;
    }

    public void ShowSelectedSprite()
    {
        if (image != null)
            image.sprite = selectedSprite;
    }
}
