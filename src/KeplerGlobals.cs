using UnityEngine;
using CitrusFramework;

/// <summary>
/// Globals tuned in the inspector.
/// </summary>
public class KeplerGlobals : Singleton<KeplerGlobals>
{
	public bool AutoPlay = false;
	public bool EasyItem = false;

	public AnimationCurve defaultUIEnter;
	public AnimationCurve defaultUIClose;
	public AnimationCurve defaultUIFadeIn;
	public AnimationCurve defaultUIFadeOut;
}
