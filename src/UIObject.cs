/*
 * Generic cell with an id, an image and optional top and bottom texts. The SetSelfButton overloads
 * rebind the Button on the same object to one click handler, given the cell, the id or nothing.
 * The SetButtonCallback overloads only store a handler that runs later through RunCallback or
 * RunCallbackAll.
 */
using UnityEngine;
using UnityEngine.UI;
using CitrusFramework;


public class UIObject : MonoBehaviourEx 
{
    public Image Img;
    public Transform TopInfo;
    public Transform BottomInfo;

    /// <summary>
    /// -1 until SetUIObject assigns an id.
    /// </summary>
    private int id = -1;

    public int Id
    {
        get { return id; }
    }

    protected Callback<int> btnCallback;
    
    protected Callback<UIObject, Button> btnCallbackAll;

    public void SetUIObject(int id,Sprite sprite,string text)
    {
        this.id = id;
        Img.sprite = sprite;
        SetTopText(text);
    }

    public void SetTopText(string text)
    {
        // A null or empty text hides that info object.
        TopInfo.gameObject.SetActive(!string.IsNullOrEmpty(text));
        UIUtility.SetText(TopInfo,text);
    }

    public void SetBottomText(string text)
    {
        BottomInfo.gameObject.SetActive(!string.IsNullOrEmpty(text));
        UIUtility.SetText(BottomInfo, text);
    }

    public void SetSelfButton(Callback<UIObject,Button> btnClick)
    {
        Button btn = GetComponent<Button>();
        if (btn)
        {
            // RemoveAllListeners clears only listeners added from code, not persistent ones set in
            // the inspector.
            btn.onClick.RemoveAllListeners();
            btn.onClick.AddListener(()=>
                {
                    btnClick(this, btn);
                });
        }
    }

    public void SetSelfButton(Callback<int> btnClick)
    {
        Button btn = GetComponent<Button>();
        if (btn)
        {
            btn.onClick.RemoveAllListeners();
            btn.onClick.AddListener(()=>
                {
                    // The field id is read at click time, so a later SetUIObject changes the id
                    // passed without rebinding.
                    btnClick(id);
                });
        }
    }

    /// <summary>
    /// With no callback, the button is only cleared and clicks do nothing from code.
    /// </summary>
    public void SetSelfButton(Callback btnClick = null)
    {
        Button btn = GetComponent<Button>();
        if (btn)
        {
            btn.onClick.RemoveAllListeners();
            if (btnClick != null)
            {
                btn.onClick.AddListener(()=>
                    {
                        btnClick();
                    });
            }
        }
    }

    public void SetButtonCallback(Callback<int> btnClick)
    {
        this.btnCallback = btnClick;

    }

    public void SetButtonCallback(Callback<UIObject,Button> btnClick)
    {
        btnCallbackAll = btnClick;
    }

    /// <summary>
    /// Stored callbacks are not tied to any button; they run only when these methods are called,
    /// and do nothing when unset.
    /// </summary>
    public void RunCallback()
    {
        if (btnCallback != null)
            btnCallback(Id);
    }

    public void RunCallbackAll(Button btn)
    {
        if (btnCallbackAll != null)
            btnCallbackAll(this, btn);
    }
}
