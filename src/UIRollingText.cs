/*
 * Scrolls a Text leftward like a marquee when it is wider than its rect, then resets and repeats.
 * Reset puts the text back at the origin, stops any running scroll and starts a new one only if
 * the text overflows and the object is active.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class UIRollingText : MonoBehaviour
{

    public Text rollingText;

    public float rollingSpeed;
    public float appearDelayTime;
    public float refreshDelayTime;
    public float endingBuffer;

    float textWidth;
    float actualWidth;

    // Use this for initialization
    void Start ()
    {
        // Visible width is taken once, at Start.
        textWidth = rollingText.rectTransform.sizeDelta.x;
    }
    
    // Update is called once per frame
    void Update ()
    {
    
    }

    public void Reset(string newString)
    {
        rollingText.rectTransform.anchoredPosition = Vector2.zero;
        rollingText.text = newString;
        StopAllCoroutines();
        if (rollingText.preferredWidth + endingBuffer > textWidth && gameObject.activeInHierarchy)
        {
            StartCoroutine(crRolling());
        }
    }

    IEnumerator crRolling()
    {
        yield return new WaitForSeconds(appearDelayTime);
        // Moves rollingSpeed units per frame until the text's right edge plus endingBuffer fits.
        // With a preferred width of 300, a buffer of 20 and a width of 200, it stops once x
        // reaches -120 or less.
        while (rollingText.preferredWidth + endingBuffer + rollingText.rectTransform.anchoredPosition.x > textWidth)
        {
            rollingText.rectTransform.anchoredPosition += new Vector2(-rollingSpeed, 0);
            yield return null;
        }
        yield return new WaitForSeconds(refreshDelayTime);
        rollingText.rectTransform.anchoredPosition = Vector2.zero;
        // Loops until Reset or deactivation stops the coroutines.
        StartCoroutine(crRolling());
    }
}
