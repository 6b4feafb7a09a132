/*
 * Defines an event carrying a child index, and a component that turns off its Animator, raises one
 * gift-gaining event per diamond in list order 0.04 seconds apart, then destroys its own
 * GameObject.
 */
using UnityEngine;
using System.Collections;
using CitrusFramework;
using UnityEngine.UI;
using DG.Tweening;

public class CenterFinishEvent : CitrusGameEvent {
	public int childIndex;

	public CenterFinishEvent(int index)
	{
		childIndex = index;
	}
}
public class DiamondGroupAnimation : MonoBehaviour {
	public System.Collections.Generic.List<GameObject> diamonds;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	public void diamondStartFly()
	{
		GetComponent<Animator>().enabled = false;
		StartCoroutine(crDiamondFly());
	}

	IEnumerator crDiamondFly()
	{
		//delay between diamonds
		float delay = 0.04f;

		float flyAnimation = 0.3f;
		float jump = 100;
		for(int i = 0; i < diamonds.Count; i++)
		{
			CitrusEventManager.instance.Raise(new PlayMapGiftGainingEvent(diamonds[i], 1, flyAnimation, 0, jump, Ease.OutQuad, true));
			yield return new WaitForSeconds(delay);
		}
		// Waits the same 0.3 seconds passed to each event, counted after the last raise, before
		// destroying the object.
		yield return new WaitForSeconds(flyAnimation);

		GameObject.Destroy(gameObject);
	}
}
