using UnityEngine;
using DG.Tweening;

/// <summary>
/// 给出一个花式事件封装
/// 大体可以分为：
/// 事件相应前期准备	Start
/// 事件相应后期响应	Update
///
/// 事件触发器：
/// 		持续监测某个目标对象
/// 		一旦条件满足，执行给定任务
/// 事件任务：
/// 		外部方法。
/// 		协程继续下去。
/// </summary>
public class KismetTrigger : KismetTask
{
	protected KismetTaskEvent mOnTrigger = null;
	protected KismetTaskEvent mOnReset = null;
	protected KismetEvaluation mEvaluator = null;
	protected KismetTask mTween = null;
	protected bool mAutoReset = true;
	protected bool mExecuted = true;

	public KismetTrigger (KismetEvaluation cond, KismetTask task, bool autoreset)
	{
		mEvaluator = cond;
		mTween = task;
		mAutoReset = autoreset;
	}

	public KismetTrigger (KismetEvaluation cond, KismetTask task)
	{
		mEvaluator = cond;
		mTween = task;
		mAutoReset = false;
	}

	/// <summary>
	/// Only used when the trigger resets itself after firing.
	/// </summary>
	public KismetTask OnReset (KismetTaskEvent evt)
	{
		mOnReset = evt;
		return this;
	}

	public KismetTask OnTrigger (KismetTaskEvent evt)
	{
		mOnTrigger = evt;
		return this;
	}

	public override void Start ()
	{
		base.Start ();
		mExecuted = false;
	}

	public override bool Update ()
	{
		//done or disabled
		if (Done)
			return true;

		//checking cond
		if (mEvaluator.Invoke () && mExecuted == false) {	
			mExecuted = true;

			mTween.Start ();			

			//fire user event
			if (mOnTrigger != null) {			
				mOnTrigger.Invoke ();
			}
		}

		// execuate tween
		if (!mExecuted || !mTween.Update ())
			return false;

		//wait next cycle, once the task is done
		if (mAutoReset) {
			if (mOnReset != null) {
				mOnReset.Invoke ();
			};
			mExecuted = false;
			return false;
		}
		return FireFinishEvent ();
	}
}

/// <summary>
/// Fires when the Animator bool is set, and clears it again so one signal starts the task only
/// once.
/// </summary>
public class KismetAnimParamTrigger : KismetTrigger
{
	public KismetAnimParamTrigger (Animator animator, string signal, KismetTask task) : base (
		//condition
		new KismetEvaluation (() =>
	{
		return animator.GetBool (signal);
	}
		),
		task)
	{
		//valid animation signal
		base.OnTrigger (new KismetTaskEvent ((() =>
		{
			animator.SetBool (signal, false);
		})));
	}
}
