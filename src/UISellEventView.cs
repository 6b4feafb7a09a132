/*
 * Starter-pack popup. Start fills the price from the store product, or a fixed string if the
 * product is missing. Buy passes payment to the IAP controller. A PurchaseStartPackEvent then runs
 * the completion sequence: disable buttons, show a message, wait until it closes, show the skin
 * collection, wait until it closes, then close. Open and Close raise overlay updates of +1 and -1.
 */
using UnityEngine;
using CitrusFramework;
using System.Collections;
using UnityEngine.UI;
using UnityEngine.Purchasing;

/// <summary>
/// Carries no data; both this view and UISellEventButton listen for it.
/// </summary>
public class PurchaseStartPackEvent : CitrusGameEvent
{

}

public class UISellEventView : MonoBehaviour
{
    [SerializeField] Button CloseBtn;
    [SerializeField] Button BuyBtn;
    [SerializeField] Text Price;

    void Start()
    {
        CloseBtn.onClick.AddListener(Close);
        BuyBtn.onClick.AddListener(Buy);

        CloseBtn.enabled = true;
        BuyBtn.enabled = true;

        Product product = Singleton<NetworkHost>.Instance.iapController.GetProductById(UnityIAPController.StarterPack);
        if (product != null)
        {
            Price.text = GameUtility.ShortenPriceString(product.metadata.localizedPriceString);
        }
        else
        {
            // Fallback price string used when the store has no product.
            Price.text = "$" + 2.99f.ToString();
        }
    }

    void Update()
    {
    }

    void OnEnable()
    {
        CitrusEventManager.instance.AddListener<PurchaseStartPackEvent>(OnPurchaseStartPackEvent, false);
    }
    void OnDisable()
    {
        CitrusEventManager.instance.RemoveListener<PurchaseStartPackEvent>(OnPurchaseStartPackEvent);
    }

    public void Open()
    {
        gameObject.SetActive(true);

        CitrusEventManager.instance.Raise(new OverlayUpdateEvent(1));
    }

    public void Close()
    {
        // Only triggers the "out" animation; the object is not deactivated here.
        GetComponent<Animator>().SetTrigger( "out" );

        CitrusEventManager.instance.Raise(new OverlayUpdateEvent(-1));
    }

    public void Buy()
    {
        string id = UnityIAPController.StarterPack;
        // A fixed price is passed to the payment call regardless of the displayed store price.
        float price = 2.99f;

        Singleton<NetworkHost>.Instance.iapController.ProcessPayment(price, id);
    }

    void OnPurchaseStartPackEvent(PurchaseStartPackEvent e)
    {
        StartCoroutine( CompletePurchase() );

    }

    IEnumerator CompletePurchase()
    {
        // Disabled so the player cannot close or buy again during the sequence.
        CloseBtn.enabled = false;
        BuyBtn.enabled = false;
        CitrusEventManager.instance.Raise(new ShowMessageEvent("StarterPack_Done", null));
        // Polls once per frame until no message is open.
        while (UnityScene.GetCurrentSceneWithCommonPopups().HaveMessage())
        {
            yield return null;
        }

        // Show skin
        GameMenuMain.Instance.ShowSkinCollection(3);
        while (GameMenuMain.Instance.HaveSkinCollection())
        {
            yield return null;
        }

        Close();
    }
}
