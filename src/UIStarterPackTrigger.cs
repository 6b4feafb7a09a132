/*
 * Starter pack pop-up that logs its opening. ShowDiamondView closes it, sets the diamond status to
 * on_sale_banner and raises ShowDiamondEvent.
 */
using UnityEngine;
using CitrusFramework;

public class UIStarterPackTrigger : UIMoveAnimationView {

	/// <summary>
	/// Reset on each Show and set by ShowDiamondView, so after closing it tells whether the diamond
	/// button ended this showing.
	/// </summary>
	private bool	bShouldShowDiamondView;

	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}

	public override void Show ()
	{
		base.Show ();
		bShouldShowDiamondView = false;
        Singleton<BIUtility>.Instance.LinkPackage("onsale_open");
	}

	public void ShowDiamondView()
	{
        Singleton<BIUtility>.Instance.LinkPackage("button_detail");
        bShouldShowDiamondView = true;

		Close();

		UserStatusManager.currentDiamondStatus = UserStatusManager.DiamondStatus.on_sale_banner;

		CitrusEventManager.instance.Raise(new ShowDiamondEvent(true));
	}

	public override void PostClose ()
	{
		base.PostClose();
	}

	public bool HaveShownDiamondView()
	{
		return bShouldShowDiamondView;
	}
}
