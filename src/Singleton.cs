using UnityEngine;

namespace CitrusFramework
{
	/// <summary>
	/// Scene component reached through a static Instance: the live one in the scene, or a new
	/// object that holds it.
	/// </summary>
	public class Singleton<T> : MonoBehaviour where T : MonoBehaviour
	{
		private static T mInstance;

		public static T Instance
		{
			get
			{
				if ((Object)mInstance == null)
				{
					mInstance = FindObjectOfType<T>();
					if ((Object)mInstance == null)
						mInstance = new GameObject(typeof(T).Name).AddComponent<T>();
				}
				return mInstance;
			}
		}
	}
}
