/*
 * Leaf tasks for the Kismet scheduler: a timed wait, playback of one animator state, and a wrapper
 * that drives a DOTween tween. Each Update returns true once finished. FireFinishEvent comes after
 * &&, so it is only reached once the finish condition holds, and the Done check returns true on
 * every later call.
 */
using UnityEngine;
using DG.Tweening;

public class KismetTimeWaitTween : KismetTask
{	
	public KismetTimeWaitTween (float duration)
	{
		mElapsed = 0f;
		mDuration = duration;
	}

	public override bool Update ()
	{
		if (Done)
			return true;

		// Frame time is summed, so the wait can overshoot its duration by up to one frame.
		mElapsed += Time.deltaTime;
		return mElapsed >= mDuration && FireFinishEvent ();
	}

	float mElapsed;
	float mDuration;
}

public class KismetAnimTween : KismetTask
{
	public KismetAnimTween (Animator anim, string clip)
	{
		mStatName = clip;
		mAnimator = anim;
	}

	public override void Start ()
	{
		base.Start ();		
		mAnimator.Play (mStatName);
		// The played state may show only on the animator's next update, so its length is read in
		// Update once it is the current state.
		mDuration = -1f;
		mElapsed = 0f;
	}

	public override bool Update ()
	{
		if (Done)
			return true;

		//critical code
		if (mDuration < 0f && mAnimator.GetCurrentAnimatorStateInfo (0).IsName (mStatName))
			mDuration = mAnimator.GetCurrentAnimatorStateInfo (0).length;
		mElapsed += Time.deltaTime;
		// While the state length is unknown, mDuration stays at -1, so the task cannot finish
		// early even though elapsed time is already counting.
		return mDuration >= 0f && mElapsed >= mDuration && FireFinishEvent ();
	}

	float mDuration;
	float mElapsed;
	Animator mAnimator;
	string mStatName = string.Empty;
}

public class KismetDOTween : KismetTask
{
	public KismetDOTween (Tween tween)
	{
		// Paused here so the tween waits until the task's Start plays it.
		tween.Pause ();
		mDOTween = tween;
		mFinished = false;
		mDOTween.OnComplete (() => {
			mFinished = true;
		});
	}

	public override void Start ()
	{
		base.Start ();
		mDOTween.Play ();
	}

	public override bool Update ()
	{
		if (Done)
			return true;

		return mFinished && FireFinishEvent ();
	}

	/// members
	Tween mDOTween;
	bool mFinished = false;
}
