using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;

/// <summary>
/// 批量管理任务的抽象依赖
/// Tweens are ligth weight objects, so creating, destroying or pooling them is not a big deal.
/// As a rule of thumb, you should fall back to pooling only in case you notice it's needed
/// </summary>

/// <summary>
/// a batch process task
/// </summary>
public class KismetGroupTween : KismetTask
{
	#region constructure
	public KismetGroupTween ()
	{
		mTweens = new List<KismetTask> ();
	}

	public KismetGroupTween (string name) : this ()
	{
		this.Name = name;
	}

	/// <summary>
	/// fork-join
	/// </summary>
	/// <param name="tweens">Tweens.</param>
	public KismetGroupTween (params KismetTask[] tweens)
	{
		mTweens = new List<KismetTask> (tweens);
	}

	public KismetGroupTween (List<KismetTask> tweens)
	{
		mTweens = tweens;
	}
	#endregion
	#region operands
	/// <summary>
	/// Batchification API entry, determined by sub class.
	/// </summary>
	/// <value>The length.</value>
	public int Length {
		get {
			return mTweens.Count;
		}
	}

	public static KismetGroupTween operator +(KismetGroupTween cluster, KismetTask sub)
	{
		return cluster.Append (sub);
	}

	//支持动态加入新Task， 并且如果此任务已经是工作状态
	//那么新加内容不受串行化限制
	public virtual KismetGroupTween Append (KismetTask sub)
	{
		mTweens.Add (sub);
		if (Work)
			sub.Start ();
		return this;
	}
	#endregion
	#region members
	protected List<KismetTask> mTweens;	//sub tasks
	#endregion
	public override void Start ()
	{
		base.Start ();

		foreach (KismetTask tween in mTweens) {
			tween.Start ();
		}
	}


	public override bool Update ()
	{	
		//当前的执行体对象如果已经完成的话
		if (Done)
			return true;
		//是否存在可以执行的子任务
		if (mTweens.Count <= 0)
			return FireFinishEvent ();
		//执行并侦测当前任务锁含的子任务
		for (int i = 0; i < mTweens.Count; ++i) {
			var tween = mTweens [i];
			// The index steps back after a removal so the next task is not skipped.
			if (tween.Update ()) {
				//只有任务已经被完成的情况下才可以移除子任务
				mTweens.RemoveAt (i--);
			}
		}
		//如果已经没有任务了就说明不需要继续工作了
		return mTweens.Count <= 0 && FireFinishEvent ();
	}
}

/// <summary>
/// Kismet ordered group tween.
/// 一个安排的过程，确定多个任务之间执行的顺序.
/// 时间分片。维护一个最基本的任务集合 -> 任务自身的执行时间
/// 不假设任务的长短，当有任务完成时，检查完成的任务是不是基本任务，是
/// 的话自动加时间补偿。
/// 满足提前结束条件即可。
/// </summary>
public class KismetOrderedGroupTween : KismetGroupTween
{
	public KismetOrderedGroupTween ()
	{
	}

	public KismetOrderedGroupTween (string name)
	{
		this.Name = name;
	}

	/// <summary>
	/// fork-join
	/// </summary>
	/// <param name="tweens">Tweens.</param>
	public KismetOrderedGroupTween (params KismetTask[] tweens) : base (tweens)
	{		
	}

	public KismetOrderedGroupTween (List<KismetTask> tweens) : base (tweens)
	{
	}

	public override KismetGroupTween Append (KismetTask sub)
	{
		mTweens.Add (sub);
		//if batch task has been working, and the first elem in the groups queue is the only one, need to start it.
		if (Work && mTweens.Count == 1) {			
			sub.Start ();
		}
		return this;
	}

	/// <summary>
	/// Base Start is skipped on purpose, because it would start every sub task at once.
	/// </summary>
	public override void Start ()
	{
		++Kismet.ActiveTween;		//debug use
		Kismet.LogTween (this, "Start()");

		if (mOnKickStart != null) {
			mOnKickStart.Invoke ();
		}
		Done = false;
		Work = true;
		//跳过基类调用

		//start the first job 		
		if (mTweens.Count > 0)
			mTweens [0].Start ();
	}

	public override bool Update ()
	{
		//是否已经触发完成标记
		if (Done)
			return true;
		//确保当前的任务中存在子元素可被执行
		if (mTweens.Count <= 0)
			return FireFinishEvent ();
		//当前任务是否完成，并且聚合出现了任务完成的状态
		if (mTweens [0].Update ()) {
			//个例优化，为的是，如果一个子任务完成了的话应该缩减聚合中子元素的规模
			mTweens.RemoveAt (0);
			// The next task starts on the same frame the previous one ends, but it gets its first
			// Update only on the next frame.
			if (mTweens.Count > 0)
				mTweens [0].Start ();
			else
				return FireFinishEvent ();
		}
		//就当前来看任务尚未完成
		return false;
	}
}
