/*
 * Runs a coroutine through the Kismet host while flattening nested IEnumerators on a stack. A
 * yielded IEnumerator is pushed and run to its end, then popped so the outer one resumes. Stop
 * ends the loop at its next pass, and Suspend makes it yield each frame without stepping.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;

public class KismetFlow
{
	public KismetFlow (string name, IEnumerator entrypoint)
	{
		KismetFlowId = name;
		mRequestQuit = false;
		mRequestWait = false;

		mNestedStack = new Stack<IEnumerator> ();
		Current = entrypoint;
		// The flow starts running as soon as it is constructed.
		Kismet.StartUnityCoroutine (SequenceCorountine ());
	}

	public string KismetFlowId = string.Empty;

	private bool mRequestWait = true;
	private bool mRequestQuit = true;
	private Stack<IEnumerator> mNestedStack;

	//////////////public interface
	public void Stop ()
	{
		mRequestQuit = true;
	}

	public void Suspend (bool pause)
	{
		mRequestWait = pause;
	}

	//////////////private methods
	IEnumerator Current {
		get {
			return mNestedStack.Peek ();
		}
		set {
			mNestedStack.Push (value);
		}
	}

	IEnumerator SequenceCorountine ()
	{
		while (true) {
			if (mRequestQuit)
				break;
			
			if (mRequestWait) {
				yield return null;
			} else {
				
				if (!Current.MoveNext ()) {
					mNestedStack.Pop ();
					if (mNestedStack.Count == 0) {
						Debug.Log (System.DateTime.Now.ToShortTimeString () + " Kismet [" + KismetFlowId + "] done!");						
						break;
					}
					continue;
				}

				// Nested enumerators are stepped within the same frame, and only other yielded
				// values are handed to Unity.
				if (Current.Current is IEnumerator) {
					Current = Current.Current as IEnumerator;
				} else {						
					yield return Current.Current;
				}
			}
		}
	}
}
