/*
 * Button that opens the starter-pack view and counts down three days from the registration date,
 * refreshing every second. It hides itself when the pack is bought or the time is up.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using CitrusFramework;

public class UISellEventButton : MonoBehaviour
{
    [SerializeField] UISellEventView SellEventView;

    [SerializeField] Text CountDown;

    void Start()
    {
        GetComponent<Button>().onClick.AddListener(SellEventView.Open);
        StartCoroutine(UpdateUI());
    }

    void OnEnable()
    {
        CitrusEventManager.instance.AddListener<PurchaseStartPackEvent>( OnPurchaseStartPackEvent, false );
    }
    void OnDisable()
    {
        CitrusEventManager.instance.RemoveListener<PurchaseStartPackEvent>( OnPurchaseStartPackEvent );
    }
    void OnPurchaseStartPackEvent(PurchaseStartPackEvent e)
    {
        gameObject.SetActive(false);
        // Stores status 1, which UpdateUI checks to keep the button hidden.
        UserStatusManager.Instance.SetStarterPackStatus(1);
    }

    IEnumerator UpdateUI()
    {
        if(UserStatusManager.Instance.GetStarterPackStatus() == 1)
        {
            gameObject.SetActive(false);
            yield break;
        }

        // Registration date is stored as ticks.
        System.DateTime registerDate = new System.DateTime(UserStatusManager.Instance.GetRegisterDate());
        System.DateTime timeOut = registerDate.AddDays(3);
        long delta = timeOut.Ticks - System.DateTime.Now.Ticks;

        if (delta < 0)
        {
            gameObject.SetActive(false);
            yield break;
        }

        System.TimeSpan span = new System.TimeSpan(delta);
        // With 2 days and 5 hours left, the text reads "2D 5H" over "Remaining".
        CountDown.text = span.Days + "D " + span.Hours + "H\nRemaining";

        yield return new WaitForSeconds(1);
        // Each pass starts a new coroutine rather than looping in place.
        StartCoroutine( UpdateUI() );
    }
}
