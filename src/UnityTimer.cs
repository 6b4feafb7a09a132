/*
 * Runs a callback after a delay on a coroutine of the given host. Each host and coroutine pair is
 * recorded, so ClearALL can stop every timer still pending.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace CitrusFramework
{
	/// <summary>
	/// Delayed callbacks run on the host's coroutines.
	/// </summary>
	public class UnityTimer : Singleton<UnityTimer>
	{
		private List<KeyValuePair<MonoBehaviour, Coroutine>> mTimers = new List<KeyValuePair<MonoBehaviour, Coroutine>>();

		public static Coroutine Start(MonoBehaviour host, float seconds, Callback cb)
		{
			return Instance.StartTimer(host, seconds, cb);
		}

		public Coroutine StartTimer(MonoBehaviour host, float seconds, Callback cb)
		{
			Coroutine timer = host.StartCoroutine(crTimer(seconds, cb));
			mTimers.Add(new KeyValuePair<MonoBehaviour, Coroutine>(host, timer));
			return timer;
		}

		IEnumerator crTimer(float seconds, Callback cb)
		{
			yield return new WaitForSeconds(seconds);
			cb();
		}

		public void ClearALL()
		{
			foreach (var timer in mTimers)
			{
				// Unity compares a destroyed host as null, so it is skipped. The list is cleared
				// afterwards, finished timers included.
				if (timer.Key != null && timer.Value != null)
					timer.Key.StopCoroutine(timer.Value);
			}
			mTimers.Clear();
		}
	}
}
