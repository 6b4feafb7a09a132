using System;
using System.Collections.Generic;

namespace CitrusFramework
{
	/// <summary>
	/// Game-wide event bus. Handlers are kept per event class; Raise calls those registered for
	/// the event's runtime type.
	/// </summary>
	public class CitrusEventManager
	{
		public delegate void EventDelegate<T>(T e) where T : CitrusGameEvent;

		private static CitrusEventManager mInstance;

		public static CitrusEventManager instance
		{
			get
			{
				if (mInstance == null)
					mInstance = new CitrusEventManager();
				return mInstance;
			}
		}

		private Dictionary<Type, List<Delegate>> mHandlers = new Dictionary<Type, List<Delegate>>();

		/// <summary>
		/// A handler already registered is not added twice unless ignoreExist is set.
		/// </summary>
		public void AddListener<T>(EventDelegate<T> handler, bool ignoreExist = false) where T : CitrusGameEvent
		{
			List<Delegate> list;
			if (!mHandlers.TryGetValue(typeof(T), out list))
			{
				list = new List<Delegate>();
				mHandlers.Add(typeof(T), list);
			}
			if (ignoreExist || !list.Contains(handler))
				list.Add(handler);
		}

		public void RemoveListener<T>(EventDelegate<T> handler) where T : CitrusGameEvent
		{
			List<Delegate> list;
			if (mHandlers.TryGetValue(typeof(T), out list))
				list.Remove(handler);
		}

		public void Raise<T>(T e) where T : CitrusGameEvent
		{
			List<Delegate> list;
			if (e == null || !mHandlers.TryGetValue(e.GetType(), out list))
				return;
			// Handlers may add or remove listeners while the event is handled.
			foreach (Delegate handler in list.ToArray())
				handler.DynamicInvoke(e);
		}
	}
}
