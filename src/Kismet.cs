using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;

/// <summary>
/// Kismet单例，手工申请实例，其初始工作是维持一个长达整个生命周期的隐藏对象
/// </summary>
public class Kismet : MonoBehaviour
{
	//////////////members
	KismetGroupTween mTweenGroups = null;
	List<KismetFlow> mActiveFlows = new List<KismetFlow> ();
	public static int AllTweenNum = 0;
	public static int ActiveTween = 0;


	/// <summary>
	/// One hidden object created on first use; every static call goes through it.
	/// </summary>
	static Kismet self = null;

	/////////////private methods
	static Kismet Self ()
	{
		if (self == null) {
			GameObject kismetGoRoot = new GameObject ("[Kismet]");
			self = kismetGoRoot.AddComponent<Kismet> ();
		}
		return self;
	}

	KismetTask AppendTween (KismetTask tween)
	{
		// The first appended task becomes an ordered group that is started at once; later tasks
		// queue behind it and run one after another.
		if (mTweenGroups == null) {
			mTweenGroups = new KismetOrderedGroupTween (tween);
			mTweenGroups.Start ();				
		} else {
			mTweenGroups += tween;
		}		
		return tween;
	}

	KismetFlow AppendFlow (string name, IEnumerator body)
	{
		mActiveFlows.Add (new KismetFlow (name, body));
		return mActiveFlows [mActiveFlows.Count - 1];
	}

	KismetFlow RemoveFlow (string name)
	{
		for (int i = 0; i < mActiveFlows.Count; ++i) {
			KismetFlow flow = mActiveFlows [i];

			// Only the first flow with this name is stopped and removed; other flows with the same
			// name stay.
			if (flow.KismetFlowId == name) {					
				flow.Stop ();
				mActiveFlows.RemoveAt (i);
				return flow;
			}
		}

		return null;
	}

	/// <summary>
	/// Logs the tween, when the task is named non empty
	/// </summary>
	/// <param name="tween">Tween.</param>
	/// <param name="format">Format.</param>
	/// <param name="args">Arguments.</param>
	public static void LogTween (KismetTask tween, string format, params object[] args)
	{
		// Tasks with an empty name are never logged.
		if (tween.Name != string.Empty)
          Debug.Log (string.Format ("[KISMET:`" + tween.Name + "`]" + format, args));
	}

	//////////////static interfcae
	/// <summary>
	/// Determine whether back ground is busy
	/// </summary>
	/// <returns><c>true</c>, if all taske done, <c>false</c> otherwise.</returns>
	public static bool Idle ()
	{
		// Idle only when no queued group is left and DOTween has nothing playing, so tweens
		// created outside Kismet also count.
		return Self ().mTweenGroups == null && DOTween.TotalPlayingTweens () == 0;
	}

	/// <summary>
	/// Creates a kismet flow.
	/// </summary>
	/// <returns>The flow.</returns>
	/// <param name="body">Body.</param>
	public static KismetFlow CreateFlow (string name, IEnumerator body)
	{
		return Self ().AppendFlow (name, body);
	}

	/// <summary>
	/// Deletes the flow.
	/// </summary>
	/// <returns>The flow.</returns>
	/// <param name="name">Name.</param>
	public static KismetFlow DeleteFlow (string name)
	{
		return Self ().RemoveFlow (name);
	}

	public static KismetTask AppendStep (KismetTask tween)
	{
		return Self ().AppendTween (tween);
	}

	public static KismetTask AppendStep (Tween tween, KismetTaskEvent evt = null)
	{
		return Self ().AppendTween (new KismetDOTween (tween).OnCompleted (evt));
	}

	public static KismetGroupTween AppendStep (string name, bool order = false)
	{
		// With order set, sub tasks run one at a time; otherwise they all run together.
		return Self ().AppendTween (order ? new KismetOrderedGroupTween (name) : new KismetGroupTween (name)) as KismetGroupTween;
	}

	/// <summary>
	/// 兼容旧的协程接口，引过来而已
	/// </summary>
	/// <param name="coroutine">Coroutine.</param>
	public static void StartUnityCoroutine (IEnumerator coroutine)
	{
		Self ().StartCoroutine (coroutine);
	}

	public static void Quit ()
	{
		// This stops every coroutine on the Kismet object, so all flows end, but the task queue is
		// not cleared.
		Self ().StopAllCoroutines ();
	}

	public static IEnumerator WaitUntilFinish ()
	{	
		var self = Self ();

		// The queue is only advanced from here; clearing it after it finishes lets the next
		// AppendStep start a fresh group.
		if (self.mTweenGroups != null) {
			while (!self.mTweenGroups.Update ()) {
				yield return null;
			}
			self.mTweenGroups = null;
		}

		while (DG.Tweening.DOTween.TotalPlayingTweens () > 0) {
			yield return null;
		}		
	}	
}
