/*
 * Makes a black Text pulse while tutorial text is being typed. TutorialTextStartEvent (raised by
 * TypeEffect) turns pulsing on, and TutorialTextEndEvent turns it off. Update moves alpha between
 * 0 and 1 by fRate each frame. When pulsing is switched off, the current cycle runs on until alpha
 * reaches 0, and then Update idles.
 */
using UnityEngine;
using UnityEngine.UI;
using CitrusFramework;

public class SentenceEnding : MonoBehaviour {

    #region member variables

    Text text;
    bool bOn = false;

    bool bDecreasing = true;
    /// <summary>
    /// Alpha step per frame, not per second. A half-cycle takes 20 frames, about a third of a
    /// second at 60 fps.
    /// </summary>
    float fRate = 0.05f;

    #endregion

    #region member functions
    void Awake () {
        text = GetComponent<Text>();
        // Starting fully transparent puts Update into its idle branch until pulsing is switched
        // on.
        text.color = new Color(0, 0, 0, 0);
    }

    void OnEnable()
    {
        CitrusEventManager.instance.AddListener<TutorialTextStartEvent>(OnTutorialTextStartEvent, false);
        CitrusEventManager.instance.AddListener<TutorialTextEndEvent>(OnTutorialTextEndEvent, false);
    }

    void OnDisable()
    {
        CitrusEventManager.instance.RemoveListener<TutorialTextStartEvent>(OnTutorialTextStartEvent);
        CitrusEventManager.instance.RemoveListener<TutorialTextEndEvent>(OnTutorialTextEndEvent);
    }

    // Update is called once per frame
    void Update () {
        float aValue = text.color.a;
        // Idles only when fully faded and switched off. A visible text keeps fading even after bOn
        // becomes false.
        if(aValue <= 0 && !bOn)
        {
            return;
        }

        if(bDecreasing)
        {
            aValue -= fRate;
        }
        else 
        {
            aValue += fRate;
        }

        // At 0 the direction flips, so the first frame after switching on stays at 0 and alpha
        // rises from the next frame.
        if (bDecreasing && aValue <= 0)
        {
            aValue = 0;
            bDecreasing = false;
        }
           

        if (!bDecreasing && aValue >= 1)
        {
            aValue = 1;
            bDecreasing = true;
        }
        text.color = new Color(0, 0, 0, aValue);
    }

    void OnTutorialTextStartEvent(TutorialTextStartEvent e)
    {
        bOn = true;
    }

    void OnTutorialTextEndEvent(TutorialTextEndEvent e)
    {
        bOn = false;
    }

    #endregion
}
