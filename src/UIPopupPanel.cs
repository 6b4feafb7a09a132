using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Message panel of the scenes without common popups; closes itself after a while.
/// </summary>
public class UIPopupPanel : MonoBehaviour
{
	public const float ShowSeconds = 2f;

	[SerializeField]
	private Text MessageText;

	private static UIPopupPanel smInstance;
	private float mShowTime = 0f;

	void Awake()
	{
		smInstance = this;
	}

	public static void Show(string message)
	{
		GameDebug.Log("Popup", string.Empty, message);
		if (smInstance == null)
			return;
		smInstance.MessageText.text = message;
		smInstance.mShowTime = 0f;
		smInstance.gameObject.SetActive(true);
	}

	void Update()
	{
		mShowTime += Time.deltaTime;
		if (mShowTime >= ShowSeconds)
			gameObject.SetActive(false);
	}
}
