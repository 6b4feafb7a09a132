/*
 * Adds a spice node to the level's collection when it is loaded, removes it when it starts to drop
 * out, and hides its Image on reset.
 */
using UnityEngine;
using UnityEngine.UI;

public class GamePuzzleNodeSpice : GamePuzzleNode
{
	float mIdleCounter = 0;
	const float IdleMax = 5.0f;

	Animator mAnimator;

	protected override void Start()
	{
		base.Start ();

		mAnimator = GetComponentInChildren<Animator> ();
	}

	public override void OnLoadToScene()
	{
		GameMain.Instance.Level.AddCollection (this);
	}

	public override void OnDropOutStart()
	{
		base.OnDropOutStart();
		GameMain.Instance.Level.RemoveCollection (this);
	}

	public override void Reset () {
		base.Reset ();
		GetComponent<Image> ().enabled = false;
	}

	protected override void Update() {
		base.Update ();

		// Time builds up only in state zhuzi01; past 5 s the counter restarts and Idle1 or Idle2
		// fires with equal chance.
		if (mAnimator.GetCurrentAnimatorStateInfo (0).IsName ("zhuzi01")) {

			mIdleCounter += Time.deltaTime;

			if (mIdleCounter > IdleMax) {
				mIdleCounter = 0;

				string trigger = ((UnityEngine.Random.Range (0, 2) != 0) ? "Idle2" : "Idle1");
				mAnimator.SetTrigger (trigger);
			}
		}
	}
}
