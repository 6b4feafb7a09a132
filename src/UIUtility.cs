using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Writes a Text or an Image found on the transform or under it.
/// </summary>
public static class UIUtility
{
	public static void SetText(Transform t, string s)
	{
		Text text = t.GetComponent<Text>() ?? t.GetComponentInChildren<Text>();
		if (text != null)
			text.text = s;
	}

	/// <summary>
	/// A number or other value, shown as its text.
	/// </summary>
	public static void SetText(Transform t, object v, bool localize)
	{
		SetText(t, v == null ? string.Empty : v.ToString());
	}

	public static void SetImage(Transform t, Sprite sprite, bool nativeSize)
	{
		Image img = t.GetComponent<Image>() ?? t.GetComponentInChildren<Image>();
		if (img == null)
			return;
		img.sprite = sprite;
		if (nativeSize)
			img.SetNativeSize();
	}
}
