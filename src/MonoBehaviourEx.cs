using UnityEngine;

public class Null
{

}

public class MonoBehaviourEx : MonoBehaviour
{	
	/// <summary>
	/// Debug in 'Mono' Under Unity Framework
	/// </summary>
	/// <param name="cond">If set to <c>true</c> cond.</param>
	public void Assert (bool cond)
	{
		#if UNITY_EDITOR
		if (!cond)
			System.Diagnostics.Debugger.Break ();
		#endif
	}

	public void Assert (bool cond, string format, params object[] args)
	{
		#if UNITY_EDITOR
		if (!cond) {
		    UnityLog (format, args);
			System.Diagnostics.Debugger.Break ();
		}
		#endif
	}

	/// <summary>
	///  to refine debug code procedure with #DEBUG...#endif flag instead.
	/// </summary>
	/// <param name="format">Format.</param>
	/// <param name="args">Arguments.</param>
	public void UnityLog (string format, params object[] args)
	{
		#if UNITY_EDITOR
		  Debug.LogFormat (string.Format("[更新水平]:================={0}============", System.DateTime.Now.ToLongTimeString ()) + format, args);
		#endif
	}

	/// <summary>
	/// 主要用于安卓平台监视Home健是否被按下
	/// </summary>
	/// <returns>The android home pressed.</returns>
	public bool IsAndroidHomePressed ()
	{
		return Application.platform == RuntimePlatform.Android && Input.GetKeyDown (KeyCode.Home);
	}

	/// <summary>
	/// Determines whether this instance is android return pressed.
	/// </summary>
	/// <returns><c>true</c> if this instance is android return pressed; otherwise, <c>false</c>.</returns>
	public bool IsAndroidReturnPressed ()
	{
		return Application.platform == RuntimePlatform.Android && Input.GetKeyDown (KeyCode.Escape);
	}
}
