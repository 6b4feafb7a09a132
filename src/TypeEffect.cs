/*
 * Typewriter effect for a UI Text. StartType takes the Text's current content, clears it, and then
 * Update reveals it a little each frame, wrapped in headingString and endingString. Rich-text tags
 * are never shown half-written: the cursor jumps over a quad tag or a whole color span at once.
 * Starting and finishing raise the tutorial start and end events, and a TutorialSkipEvent makes
 * the next update finish immediately. Finish then invokes myEvent.
 */
using UnityEngine;
using System;
using UnityEngine.UI;
using CitrusFramework;

[RequireComponent(typeof(Text))]
public class TypeEffect : MonoBehaviour
{
    /// <summary>
    /// Invoked at the end of Finish. Start creates an empty event if none was assigned.
    /// </summary>
    public UnityEngine.Events.UnityEvent myEvent;
    /// <summary>
    /// Reveal speed in characters per second. Start raises anything below 1 to 1, so the cursor
    /// always advances.
    /// </summary>
    public int charsPerSecond;
    /// <summary>
    /// Any sound you would like the TypeWriter component to play
    /// </summary>
    public AudioClip mAudioClip;
	/// <summary>
	/// Set by StartType or StartTypeNoReload and cleared by Finish; OnStartWriter does nothing
	/// while it is false.
	/// </summary>
	private bool m_isActive;
    /// <summary>
    /// Reveal cursor into m_words. It is a float so that fractional per-frame progress accumulates,
    /// and it is truncated to int for Substring.
    /// </summary>
    private float m_CurrentLength;
    /// <summary>
    /// The initial text content
    /// </summary>
    private string m_words;

    /// <summary>
    /// Set only by ReloadText; Finish and OnStartWriter dereference it.
    /// </summary>
    private Text m_text;

    private const string blank = "";

    /// <summary>
    /// skip the typing effect
    /// </summary>
    private bool bSkip = false;


    public string headingString = string.Empty;
    private string endingString = string.Empty;

    // Use this for initialization
    void Start()
    {
        if (myEvent == null)
        {
            myEvent = new UnityEngine.Events.UnityEvent();
        }
        charsPerSecond = Mathf.Max(1, charsPerSecond);

        if (GetComponent<TextPic>() != null)
        {
            endingString = string.Empty;
        }
    }

    void OnEnable()
    {
        CitrusEventManager.instance.AddListener<TutorialSkipEvent>(OnTutorialSkipEvent, false);
    }

    void OnDisable()
    {
        CitrusEventManager.instance.RemoveListener<TutorialSkipEvent>(OnTutorialSkipEvent);
    }

    /// <summary>
    /// Only sets a flag. The next OnStartWriter sees it and finishes, and Finish clears it.
    /// </summary>
    void OnTutorialSkipEvent(TutorialSkipEvent e)
    {
        bSkip = true;
    }

    /// <summary>
    /// Reload the text
    /// </summary>
    public void ReloadText()
    {
        m_text = GetComponent<Text>();
        m_words = m_text.text;
        m_text.text = string.Empty;
    }

    /// <summary>
    /// Resets to specified text
    /// </summary>
    void ResetToBegin()
    {
        m_CurrentLength = 0;
    }

    /// <summary>
    /// Enables the update loop and allows the TypeWriter component to perform the Sentence animation
    /// </summary>
    public void StartType()
    {
        // Captures the text before clearing it, then rewinds the cursor. The start event lets
        // SentenceEnding begin pulsing.
        ReloadText();
        ResetToBegin();
        m_isActive = true;
        CitrusEventManager.instance.Raise(new TutorialTextStartEvent());
    }

    public void StartTypeNoReload()
    {
        // Reuses m_words and m_text from an earlier ReloadText; it needs that call to have
        // happened at least once.
        ResetToBegin();
        m_isActive = true;
        CitrusEventManager.instance.Raise(new TutorialTextStartEvent());
    }

    /// <summary>
    /// Finishs the type writer.
    /// </summary>
    public void Finish()
    {
        m_isActive = false;
        bSkip = false;
        m_CurrentLength = 0;
        // Shows the full text even when skipped partway through, and only then raises the end
        // event.
        m_text.text = headingString + AddBlankInToString(m_words) + endingString;
        CitrusEventManager.instance.Raise(new TutorialTextEndEvent());
        // An exception from a listener is logged rather than thrown, so the state reset above
        // always stands.
        try
        {
            myEvent.Invoke();
        }
        catch (Exception e)
        {
            Debug.Log("Type writer exception" + e.Message);
        }
    }

    void OnStartWriter()
    {
        if (m_isActive)
        {
            // Complete once the shown text is as long as heading, words and ending together, or
            // once a skip has arrived.
            if (m_text.text.Length == GetTotalStringLength() || bSkip)
            {
                Finish();
            }
            else
            {
                // At 20 characters per second and 60 fps, the cursor gains about 0.33 per frame,
                // so a new character appears roughly every third frame.
                m_CurrentLength += charsPerSecond * Time.deltaTime;

                // Overshooting the end shows everything and finishes instead of letting Substring
                // run out of range.
                if ((int)m_CurrentLength > m_words.Length)
                {
                    m_text.text = headingString + AddBlankInToString(m_words) + endingString;
                    Finish();
                    return;
                }

                // if uiText has any BBCode?
                // because the string might be long, so get only the part that changing.
                var uiText = m_words.Substring(0, (int)m_CurrentLength);

                // if a breaket is exist, block it and do not render yet.
                int breaketRef = 0;
                // A positive count means a "<" has been reached without its ">".
                for (int i = 0; i < uiText.Length; i++)
                {
                    var charText = uiText.Substring(i, 1);
                    if (charText == "<")
                    {
                        breaketRef++;
                    }
                    if (charText == ">")
                    {
                        breaketRef--;
                    }
                }
                if (breaketRef > 0)
                {
                    // Pulls the cursor back to just after the unclosed "<". This drops the
                    // fractional progress, and the tag branches below then handle the tag as a
                    // whole.
                    m_CurrentLength = uiText.LastIndexOf("<") + 1;
                    uiText = m_words.Substring(0, (int)m_CurrentLength);
                }

                // A quad tag is revealed in one step, up to and including its ">".
                if (uiText.EndsWith("<") && m_words.Substring((int)m_CurrentLength).StartsWith("quad"))
                {
                    int endIndex = m_words.Substring((int)m_CurrentLength).IndexOf(">");
                    m_CurrentLength += endIndex + 1;
                    m_text.text = headingString + AddBlankInToString(m_words.Substring(0, (int)m_CurrentLength)) + endingString;
                }
                else if (uiText.EndsWith("<") && m_words.Substring((int)m_CurrentLength).StartsWith("color"))
                {
                    // An opening color tag reveals the whole span in one step. For "Hi
                    // <color=red>cat</color>", the cursor at 4 finds "/color>" at offset 14 and
                    // moves to 4 + 14 + 7 = 25, the full length.
                    int endIndex = m_words.Substring((int)m_CurrentLength).IndexOf("/color>");
                    m_CurrentLength += endIndex + 7;
                    m_text.text = headingString + AddBlankInToString(m_words.Substring(0, (int)m_CurrentLength)) + endingString;
                }
                else if (uiText.EndsWith("<") && m_words.Substring((int)m_CurrentLength).StartsWith("/color>"))
                {
                    // A bare closing tag is skipped as its 7 characters.
                    m_CurrentLength += 7;
                    m_text.text = headingString + AddBlankInToString(m_words.Substring(0, (int)m_CurrentLength)) + endingString;
                }
                else
                {
                    int colorIndex = m_words.Substring((int)m_CurrentLength).IndexOf("<color");
                    int slashIndex = m_words.Substring((int)m_CurrentLength).IndexOf("/color>");
                    bool ignore = false;
                    // If a "/color>" lies ahead with no "<color" before it, the cursor is inside a
                    // coloured run. It jumps past that closing tag so the span never renders
                    // unclosed.
                    if (slashIndex != -1 && colorIndex == -1)
                    {
                        ignore = true;
                    }
                    else if (slashIndex < colorIndex)
                    {
                        ignore = true;
                    }

                    if (ignore)
                    {
                        int endIndex = m_words.Substring((int)m_CurrentLength).IndexOf("/color>");
                        m_CurrentLength += endIndex + 7;
                        m_text.text = headingString + AddBlankInToString(m_words.Substring(0, (int)m_CurrentLength)) + endingString;
                    }
                    else
                    {
                        // Plain text: reveal exactly up to the cursor.
                        m_text.text = headingString + AddBlankInToString(uiText) + endingString;
                    }
                }
            }
        }
    }

    string AddBlankInToString(string originalString)
    {
        return originalString.Replace("\n", "\n");
    }

    void Update()
    {
        OnStartWriter();
    }

    int GetTotalStringLength()
    {
        // Target length for the completion check in OnStartWriter, measured the same way the
        // displayed text is built.
        return headingString.Length + AddBlankInToString(m_words).Length + endingString.Length;
    }
}
