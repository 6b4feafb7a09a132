using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

/// <summary>
/// Objects as a scene file or a prefab holds them, for the scene builders and the tests.
/// </summary>
public static class SceneObjects
{
	public static GameObject Child(Transform parent, string name, bool active = true)
	{
		var go = new GameObject(name);
		go.transform.SetParent(parent, false);
		go.SetActive(active);
		return go;
	}

	public static GameObject Child(GameObject parent, string name, bool active = true)
	{
		return Child(parent.transform, name, active);
	}

	/// <summary>
	/// A popup view T on go as its prefab holds it: a CanvasGroup, the enter and close tweens (which
	/// end in PostShow and PostClose; a clone of a prefab gets them without these listeners) and a mask.
	/// </summary>
	public static T Popup<T>(GameObject go) where T : UIMoveAnimationView
	{
		go.AddComponent<CanvasGroup>();
		T view = go.AddComponent<T>();
		GameObject content = Child(go, "Content");
		view.enterAnimation = content.AddComponent<DOTweenAnimation>();
		view.enterAnimation.onComplete.AddListener(view.PostShow);
		content.AddComponent<DOTweenAnimation>().onComplete.AddListener(view.PostClose);
		view.Mask = Child(go, "Mask", false);
		view.Mask.AddComponent<Image>();
		return view;
	}
}
