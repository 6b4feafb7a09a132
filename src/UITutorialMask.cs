/*
 * Tutorial overlay: clicks report a MASK button to the tutorial, and content switches the shield
 * on or off.
 */
using UnityEngine;
using CitrusFramework;

public class UITutorialMask : MonoBehaviourEx {

	public Animator	anim;
    public GameObject content;

	public void OnClickMask()
	{
        GameTutorialMain.Instance.CheckIsTutorialBtn(GameTutorialMain.ButtonFunctionType.MASK);
    }

	public void ShowMask(bool bShow) 
	{
		if(bShow)
		{
			// Clearing the opposite trigger keeps a pending one from firing after this request.
			anim.ResetTrigger("Hide");
			anim.SetTrigger("Show");
		}
		else
		{
			anim.ResetTrigger("Show");
			anim.SetTrigger("Hide");
		}
	}

	public void HideShield()
	{
		content.SetActive (false);
	}

	public void ShowShield()
	{
		content.SetActive (true);
	}
}
