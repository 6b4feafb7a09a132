using UnityEngine;

public class UIStartBoost : MonoBehaviour {

	public int	ItemId;

	// Use this for initialization
	void Start () {
        
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	/// <summary>
	/// Picking a booster counts as pressing tutorial button 1.
	/// </summary>
	public void OnBoosterSelected()
	{
		GameTutorialMain.Instance.CheckIsTutorialBtn(GameTutorialMain.ButtonFunctionType.NEXT);
	}
}
