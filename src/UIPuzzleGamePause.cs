/*
 * Runs the pause menu: it shows the music, sound and notification toggles, version and account
 * labels, and the quit, reset and feedback actions. Each toggle is a pair of buttons, where
 * element 0 is visible when the setting is on and element 1 when it is off; the shared setters
 * keep the pair, the stored user setting and any raised event in step. Quitting is deferred:
 * QuitLevel only closes the menu and sets a flag, and the leave confirmation opens once the close
 * finishes, through PostClose or HideMask. The mask button is disabled during show and close
 * animations and enabled only once the menu is fully shown.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using CitrusFramework;
using UnityEngine.UI;

public class UIPuzzleGamePause : UIMoveAnimationView
{
	public List<Button> Musics;
	public List<Button> Sounds;

	/// <summary>
	/// Set by QuitLevel and cleared by ShowEarlyQuit, so the confirmation opens once even though
	/// both PostClose and HideMask call it.
	/// </summary>
	private bool isEarlyQuit = false;
	private Animator anim;
	public Text Version;
	public Text DataVersion;
	public Text Client;
    public Text FacebookID;
    public GameObject settingMark;

	private Button maskButton;
	/// <summary>
	/// Labels are filled once here from the stored values; a missing name or Facebook ID is shown
	/// as Guest.
	/// </summary>
	void Start()
	{
		if(Mask)
		{
			maskButton = Mask.GetComponent<Button>();
		}
		anim = GetComponent<Animator>();

		bool musictoggle = UserStatusManager.Instance.GetMusicToggle();
		Musics [0].gameObject.SetActive (musictoggle);
		Musics [1].gameObject.SetActive (!musictoggle);

		bool soundtoggle = UserStatusManager.Instance.GetSoundToggle();
		Sounds [0].gameObject.SetActive (soundtoggle);
		Sounds [1].gameObject.SetActive (!soundtoggle);

		if (Version != null)
		{
			Version.text = "Version:" + Application.version;
		}
		if (DataVersion != null)
		{
            DataVersion.text = "Data Version:" + Singleton<GameAssetManager>.Instance.GetBundleVersionAndId();
		}
		if (Client != null)
		{
			string name = UserStatusManager.Instance.GetName();
			if (!string.IsNullOrEmpty(name))
			{
				Client.text = "Client:" + name;
			}
			else
			{
				Client.text = "Client:Guest";
			}
		}
        if(FacebookID!=null)
        {
            string id = UserStatusManager.Instance.GetCurrentUserFBId();
            if(!string.IsNullOrEmpty(id))
            {
                FacebookID.text = "Facebook ID:" + id;
            }
            else
            {
                FacebookID.text = "Facebook ID:Guest";
            }

        }

        if (settingMark != null)
        {
            settingMark.SetActive(UserStatusManager.Instance.GetNotificationToggle());
        }
	}

	void OnEnable()
	{
	}

    void OnDisable()
    {
    }

	public void MusicOn() 
    {
        SetMusic(true);
    }
	public void MusicOff()
    { 
        SetMusic(false);
    }
	/// <summary>
	/// The current state is read from which button is visible, so the pair must stay in step with
	/// the stored setting.
	/// </summary>
	public void MusicBtn()
    { 
        SetMusic(!Musics [0].gameObject.activeSelf);
    }
    /// <summary>
    /// Music is stored as 1 or 0 and also raised as a volume event with 0.5 as its second argument,
    /// so playing music reacts without reading the setting.
    /// </summary>
    void SetMusic(bool bOn)
    {
        Musics[0].gameObject.SetActive(bOn);
        Musics[1].gameObject.SetActive(!bOn);        

        if (bOn)
        {
            UserStatusManager.Instance.SetMusicToggle(1);
            CitrusEventManager.instance.Raise(new MusicVolumeEvent(1, 0.5f));
        }
        else
        {
            UserStatusManager.Instance.SetMusicToggle(0);
            CitrusEventManager.instance.Raise(new MusicVolumeEvent(0, 0.5f));
        }
		GameTutorialMain.Instance.CheckIsTutorialBtn(GameTutorialMain.ButtonFunctionType.NEXT);
    }
	public void SoundOn()
    { 
        SetSound(true);
    }
	public void SoundOff()
    { 
        SetSound(false);
    }
	public void SoundBtn()
    { 
        SetSound(!Sounds [0].gameObject.activeSelf);
    }

    void SetSound(bool bOn)
    {
        Sounds[0].gameObject.SetActive(bOn);
        Sounds[1].gameObject.SetActive(!bOn);           

        if (bOn)
        {
            UserStatusManager.Instance.SetSoundToggle(1);
        }
        else
        {
            UserStatusManager.Instance.SetSoundToggle(0);
        }
		GameTutorialMain.Instance.CheckIsTutorialBtn(GameTutorialMain.ButtonFunctionType.NEXT);
    }
	/// <summary>
	/// Only closes the menu here; the leave confirmation waits for the close to finish.
	/// </summary>
	public void QuitLevel()
	{
		Close ();
		isEarlyQuit = true;

		GameTutorialMain.Instance.CheckIsTutorialBtn(GameTutorialMain.ButtonFunctionType.NEXT);
	}
	void ShowEarlyQuit()
	{
		if (isEarlyQuit)
		{
			GameMain.Instance.ShowLeaveConfirmationView ();
			isEarlyQuit = false;
		}
	}
	public void ResetLevel()
	{
		Close ();

		GameTutorialMain.Instance.CheckIsTutorialBtn(GameTutorialMain.ButtonFunctionType.NEXT);

		GameMain.Instance.ResetLevel();
	}
	public override void PostClose()
    {
        base.PostClose();
		ShowEarlyQuit ();
    }

	/// <summary>
	/// Does not call the base Show, so this view drives its own animator and mask.
	/// </summary>
	public override void Show()
	{
		anim.SetBool ("bShow", true);
		
		if(Mask)
    	{
			Mask.SetActive(true);    	
			maskButton.enabled = false;
		}
	}
	/// <summary>
	/// Re-enables mask taps only now, so a tap during the show animation cannot close the menu.
	/// </summary>
	public void PostShow()
	{
		if(Mask)
		{
			maskButton.enabled = true;
		}

		UnityScene.GetCurrentScene ().HiliteObject (GameMain.Instance.puzzleHub.pauseButton, false, GameTutorialMain.SortingLayer.TOP);
	}

	/// <summary>
	/// Does not call the base Close. It clears the tutorial overrides and blocks mask taps while
	/// the menu animates out.
	/// </summary>
	public override void Close()
    {
        anim.SetBool("bShow", false);

		GameTutorialMain.Instance.RemoveAllOveride ();
		if(Mask)
		{
			maskButton.enabled = false;
		}
	}
	public void HideMask()
	{
		if(Mask)
		{
			Mask.SetActive(false);
		}

		ShowEarlyQuit ();
	}
    /// <summary>
    /// Flips the stored notification setting and shows the mark for the new state.
    /// </summary>
    public void ChangeNotification()
    {
        bool isOn = UserStatusManager.Instance.GetNotificationToggle();

        settingMark.SetActive(!isOn);
        if (isOn)
        {
            UserStatusManager.Instance.SetNotificationToggle(0);
        }
        else
        {
            UserStatusManager.Instance.SetNotificationToggle(1);
        }
    }
    public void ToggleDebug()
    {
    }

    /// <summary>
    /// Stops at 10 daily feedback entries and shows a limit message instead of the feedback view.
    /// </summary>
    public void ShowFeedbackView()
    {
        if(UserStatusManager.Instance.GetFeedbackDaily() >= 10)
        {
            CitrusEventManager.instance.Raise(new ShowMessageEvent("Feedback_limit"));
            return;
        }
        GameMenuMain.Instance.ShowFeedback();
    }
}
