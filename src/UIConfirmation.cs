using UnityEngine;
using UnityEngine.UI;
using CitrusFramework;

/// <summary>
/// Pooled yes/no popup. Yes runs the callback, which raises ConfirmationCloseEvent when done; that
/// event (or No) closes the popup.
/// </summary>
public class UIConfirmation : UIMoveAnimationView
{
    [SerializeField] Text infoText;

    private Callback mYesCallback;
    private bool mOpen = false;

    void OnEnable()
    {
        CitrusEventManager.instance.AddListener<ConfirmationCloseEvent>(OnConfirmationCloseEvent, false);
    }

    void OnDisable()
    {
        CitrusEventManager.instance.RemoveListener<ConfirmationCloseEvent>(OnConfirmationCloseEvent);
    }

    /// <summary>
    /// info is shown as given; an empty info keeps the popup's own text.
    /// </summary>
    public void SetupInformation(string info, Callback yes)
    {
        mYesCallback = yes;
        mOpen = true;
        if (infoText != null && !string.IsNullOrEmpty(info))
            infoText.text = info;
    }

    public void Yes()
    {
        ToggleButtonActive(false);
        if (mYesCallback != null)
            mYesCallback();
    }

    public void No()
    {
        ClosePopup();
    }

    void OnConfirmationCloseEvent(ConfirmationCloseEvent e)
    {
        ClosePopup();
    }

    // Closes once; the pool takes the object back when the close tween ends.
    void ClosePopup()
    {
        if (!mOpen)
            return;
        mOpen = false;
        mYesCallback = null;
        CommonPopupClose();
    }
}
