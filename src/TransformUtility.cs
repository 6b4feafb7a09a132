/*
 * Static helpers that re-parent a transform, destroy every child under a parent, reset a local
 * transform, and stretch a RectTransform over its parent.
 */
using UnityEngine;

/// <summary>
/// Hierarchy helpers.
/// </summary>
public static class TransformUtility
{
	public static void SetParent(Transform child, Transform parent, bool worldPositionStays)
	{
		child.SetParent(parent, worldPositionStays);
	}

	public static void KillChildren(Transform parent)
	{
		// Object.Destroy takes effect only at the end of the frame, so the children stay counted
		// while the loop runs.
		for (int i = parent.childCount - 1; i >= 0; --i)
			Object.Destroy(parent.GetChild(i).gameObject);
	}

	public static void SetIdentityLocal(Transform t)
	{
		t.localPosition = Vector3.zero;
		t.localScale = Vector3.one;
		t.localRotation = Quaternion.identity;
	}

	/// <summary>
	/// Stretches the rect over its grid cell.
	/// </summary>
	public static void FullInGridCell(this RectTransform rt)
	{
		if (rt == null)
			return;
		// Anchors spanning 0 to 1, with zero offset and size delta, make the rect exactly its
		// parent's size.
		rt.anchorMin = Vector2.zero;
		rt.anchorMax = Vector2.one;
		rt.pivot = new Vector2(0.5f, 0.5f);
		rt.anchoredPosition = Vector2.zero;
		rt.sizeDelta = Vector2.zero;
	}
}
