/*
 * Top bar showing the diamond balance and an on-sale badge, driven by framework events while
 * enabled. Resource updates rewrite the text. Gift events fly an object into the diamond counter,
 * credit the diamonds when it lands and destroy the object. Highlight events spotlight the diamond
 * area. Refill-life events replay a refill effect only if bWillShowEffect was set beforehand,
 * which UIRestoreLifeView does after a purchase. Listeners are added in OnEnable and removed in
 * OnDisable, so a disabled bar handles no events.
 */
using UnityEngine;
using CitrusFramework;
using DG.Tweening;

/// <summary>
/// Carries no data; raising it only signals that lives were refilled.
/// </summary>
public class RefillLifeEvent : CitrusGameEvent
{
    public RefillLifeEvent():base()
    {

    }
}

public class UIResourceTopMenu : MonoBehaviour {
    public Transform diamond;
    public GameObject diamondIcon;
    public GameObject diamondVSpace;
    public GameObject onSale;
    public GameObject fillLifeEffect;

    /// <summary>
    /// One-shot flag: set by another component, read and cleared by OnRefillLifeEvent.
    /// </summary>
    [HideInInspector]
    public bool bWillShowEffect;

    void Start()
    {
        bWillShowEffect = false;
        UpdateText();
    }
	
	void Update ()
    {
	}

    void OnEnable()
    {
        CitrusEventManager.instance.AddListener<ResourceUpdateEvent>(OnResourceUpdateEvent, false);
        CitrusEventManager.instance.AddListener<PlayMapGiftGainingEvent>(OnPlayMapGiftGainingEvent, false);
        CitrusEventManager.instance.AddListener<HiliteDiamondEvent>(OnHiliteDiamondEvent, false);
        CitrusEventManager.instance.AddListener<RefillLifeEvent>(OnRefillLifeEvent, false);
    }


    void OnDisable()
    {
        CitrusEventManager.instance.RemoveListener<ResourceUpdateEvent>(OnResourceUpdateEvent);
        CitrusEventManager.instance.RemoveListener<PlayMapGiftGainingEvent>(OnPlayMapGiftGainingEvent);
        CitrusEventManager.instance.RemoveListener<HiliteDiamondEvent>(OnHiliteDiamondEvent);
        CitrusEventManager.instance.RemoveListener<RefillLifeEvent>(OnRefillLifeEvent);
    }

    void OnPlayMapGiftGainingEvent(PlayMapGiftGainingEvent e)
    {
        // Target 0 takes no action and target 1 means diamonds; any other target is ignored.
        if (e.targetId == 0)
        {
            
        }
        else if (e.targetId == 1)
        {
            // Vertical layouts jump to the origin of the vertical spacer; otherwise the object
            // jumps to the icon's local position under the diamond counter.
            if (e.isVertical)
            {
                e.flyingObject.transform.SetParent(diamondVSpace.transform);
                e.flyingObject.transform.DOLocalJump(Vector3.zero, e.jump, 1, e.duration).SetEase(e.easeType);
            }
            else
            {
                e.flyingObject.transform.SetParent(diamond);
                e.flyingObject.transform.DOLocalJump(diamondIcon.transform.localPosition, e.jump, 1, e.duration).SetEase(e.easeType);
            }
            // Diamonds are credited only in the scale tween's completion callback, so the balance
            // changes when the animation ends. A count of zero or less still plays the shrink and
            // destroys the object. Raising ResourceUpdateEvent makes this bar's own listener
            // refresh the text.
            e.flyingObject.transform.DOScale(diamondIcon.transform.localScale, e.duration).OnComplete(() =>
                {
                    if (e.count > 0)
                    {
                        UserItemManager.Instance.AddItem(UserItemManager.diamondId, e.count);
                        CitrusEventManager.instance.Raise(new ResourceUpdateEvent());
                    }
                    diamondIcon.GetComponent<Animator>().SetTrigger("bShrink");
                    Destroy(e.flyingObject);
                }
            );
        }
    }

    void OnHiliteDiamondEvent(HiliteDiamondEvent e)
    {
        UnityScene.GetCurrentScene().HiliteObject(diamond.gameObject, false, 0);
    }

    void OnResourceUpdateEvent(ResourceUpdateEvent e)
    {
        UpdateText();
    }

    void OnRefillLifeEvent(RefillLifeEvent e)
    {
        if (bWillShowEffect)
        {
            // Turning the effect off before turning it on restarts it even when it is still active
            // from an earlier refill.
            fillLifeEffect.SetActive(false);
            fillLifeEffect.SetActive(true);
        }
        // Cleared on every event, so the flag covers one refill only and an unflagged refill shows
        // no effect.
        bWillShowEffect = false;
    }

    private void UpdateText()
    {
        UIUtility.SetText(diamond, GameUtility.TransformToShorterForm(UserItemManager.Instance.GetCount(UserItemManager.diamondId)));
        // The badge is shown when either of the two purchase statuses reads 0.
        onSale.SetActive(UserStatusManager.Instance.GetDavinciPurchase() == 0 || UserStatusManager.Instance.GetHotDealPurchase() == 0);
    }

    public void AddGold()
    {
        GameMenuMain.Instance.ShowGoldView();
    }

    public void AddDiamond()
    {
        // The reason is recorded before the diamond view opens.
        UserStatusManager.currentDiamondStatus = UserStatusManager.DiamondStatus.buy_gems;
        GameMenuMain.Instance.ShowDiamondView(false);
    }
}
