/*
 * Shows the remaining count for one limit type every frame, clamped at zero. When an Animator is
 * present, its "bLeftFive" flag is set while 1 to 5 remain, so 0 turns it off again.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class PuzzleLimit : MonoBehaviourEx
{
	public Text backEffect;
	public Text realNumber;

	public GameMain.LimitType Type = GameMain.LimitType.None;

	private Animator anim;
	// Use this for initialization
	void Start()
	{
		anim = GetComponent<Animator> ();
	}
	
	// Update is called once per frame)
	void Update()
	{
		if(GameMain.Instance.Level == null)
			return;
		
		int lCounter = GameMain.Instance.Level.GetLimitCounter(Type);
		if (lCounter <= 0)
			lCounter = 0;
		
		// With both text fields assigned, the number goes into each of them; otherwise it goes
		// into the text under this object.
		if (backEffect && realNumber) {
			backEffect.text = lCounter.ToString();
			realNumber.text = lCounter.ToString();
		} else
			UIUtility.SetText(transform, lCounter.ToString());

		if (anim) {
			if (lCounter >= 1 && lCounter <= 5) {
				anim.SetBool ("bLeftFive", true);
			}
			else {
				anim.SetBool("bLeftFive",false);
			}
		}
	}
}
