/*
 * Runs the rating prompt panel. Start reads the reward amount once. GotoRate stores the rating
 * state and reward and hides the buttons. It then sends the player to the store. When the app
 * resumes after that, the panel closes. A feedback close event also closes it, heard only while
 * the panel is enabled.
 */
using UnityEngine;
using CitrusFramework;
using UnityEngine.UI;

/** 评教按钮交互逻辑 */
public class UIRating : UIMoveAnimationView {

	public Text rewardText;
	
	private int reward;
	
	private bool bRated = false;	// 点过评教按钮
	
	void Start () {
		reward = GameValueManager.Instance.GetValue((int)GameValueManager.ValueID.RatingReward).Value;
		rewardText.text = "+" + reward.ToString();
	}

	void Update () {

	}

	public void UserClose()
	{
		Close();
		BIUtility.Instance.Rate("button_close");
	}
	
	/// <summary>
	/// Clearing bRated on every close stops a later resume from closing the panel a second time.
	/// </summary>
	public override void Close() {
		base.Close();
		bRated = false;
	}
	
	void OnEnable()
	{
		// Paired with the removal in OnDisable, so a disabled panel ignores feedback close events.
		CitrusEventManager.instance.AddListener<FeedbackCloseEvent>(OnFeedbackCloseEvent, false);
	}

	void OnDisable()
	{
		CitrusEventManager.instance.RemoveListener<FeedbackCloseEvent>(OnFeedbackCloseEvent);
	}

    /** 点了评教按钮于是跳向评教 */
	public void GotoRate()
	{
		BIUtility.Instance.Rate("button_rate");
		
		UserStatusManager.Instance.SetRatingTime(1L);
		ToggleButtonActive(false);
		bRated = true;
		
		// Stores the reward read in Start, not a fresh read of the game value.
		UserStatusManager.Instance.SetRatingReward(reward);

		Application.OpenURL("market://details?id=com.example.puzzlegame");
	}
	
	public void GotoFeedback()
	{
		BIUtility.Instance.Rate("button_spitslot");
		
		GameMenuMain.Instance.ShowFeedback();
	}
	
	private void OnFeedbackCloseEvent(FeedbackCloseEvent e)
	{
		Close();
	}
	
	void OnApplicationPause(bool isPause) {
		if (false == isPause && bRated) {	// 玩家1.点了评教按钮2.跳去评教3.进入游戏，认为评教完成，关闭按钮
			Close();
		}
    }
}
