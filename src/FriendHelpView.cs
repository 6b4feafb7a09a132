/*
 * Runs a Facebook friend-list popup in four modes: ask for stamina, ask to unlock a world, invite,
 * or send stamina. UpdateWithMode sets the mode, the title and which groups show. RefreshGrid runs
 * on Start and on every show. It fills the grid from pending friends in Invite mode and from
 * current friends otherwise, and may replace the layout with an invite prompt. Because RefreshGrid
 * reads helpMode and overrides groups that UpdateWithMode set, the mode must be set before the
 * popup is shown. SendRequest sends to the checked rows. PostClose can reopen the popup in Invite
 * mode.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using CitrusFramework;
using UnityEngine.UI;
using Facebook.Unity;

public class HelpViewCloseEvent : CitrusGameEvent
{

}

public class UIFriendHelpView : UIMoveAnimationView
{
    public enum FriendHelpMode
    {
        AskForStamina,
        AskForUnlockWorld,
        Invite,
        SendStamina
    };

    private FriendHelpMode helpMode;
    /// <summary>
    /// Only used by the unlock request, which sends worldIndex + 2.
    /// </summary>
    private int worldIndex;

    public GameObject currentFriendPrefab;
    public GameObject grid;
    public GameObject checkAllMark;
    public GameObject selectAll;
    public Text title;
    public Text warningText;

    public GameObject topInvite;
    public GameObject topAsk;
    public GameObject topSend;

    public GameObject refillGroup;
    public GameObject unlockGroup;
    public GameObject inviteGroup;

    /// <summary>
    /// Set by RefreshGrid when a logged-in user has no current friends in a non-invite mode. Only
    /// UpdateWithMode clears it.
    /// </summary>
    bool bChangeSendToInvite;
    /// <summary>
    /// Set when SendRequest is pressed in the switched layout. PostClose uses it to reopen the
    /// popup as Invite, and UpdateWithMode clears it.
    /// </summary>
    bool bShowPostInvite;
    static Callback agm;



    void Start()
    {
        RefreshGrid();
    }

    void Update()
    {
    }

    void OnEnable()
    {
        CitrusEventManager.instance.AddListener<HelpViewCloseEvent>(OnHelpViewCloseEvent);
        CitrusEventManager.instance.AddListener<FacebookLogOutEvent>(OnFacebookLogOutEvent);
    }

    void OnDisable()
    {
        CitrusEventManager.instance.RemoveListener<HelpViewCloseEvent>(OnHelpViewCloseEvent);
        CitrusEventManager.instance.RemoveListener<FacebookLogOutEvent>(OnFacebookLogOutEvent);
    }

    void OnFacebookLogOutEvent(FacebookLogOutEvent e)
    {
        // The rows are hidden but not destroyed, so RefreshGrid can reuse them later.
        for (int i = 0, imax = grid.transform.childCount; i < imax; ++i)
        {
            grid.transform.GetChild(i).gameObject.SetActive(false);
        }
    }

    void OnHelpViewCloseEvent(HelpViewCloseEvent e)
    {
        Close();
    }

    public override void CommonPopupShow(bool bNoFade = false)
    {
        RefreshGrid();
        base.CommonPopupShow(bNoFade);
    }
    public override void Close()
    {
        base.CommonPopupClose();
    }

    /// <summary>
    /// For the top bars, topAsk shows in both ask modes. For the groups, unlockGroup is shared by
    /// AskForUnlockWorld and SendStamina. Both flags are reset here, which undoes any earlier
    /// switch to the invite layout.
    /// </summary>
    public void UpdateWithMode(FriendHelpMode mode, int index = 0)
    {
        helpMode = mode;
        worldIndex = index;
        if (helpMode == FriendHelpMode.AskForStamina)
        {
            title.text = I2.Loc.ScriptLocalization.Get("Ask_Friend_Des_1");
        }
        else if (helpMode == FriendHelpMode.AskForUnlockWorld)
        {
            title.text = I2.Loc.ScriptLocalization.Get("Invite_Friend_unlockDes");
        }
        else if (helpMode == FriendHelpMode.Invite)
        {
            title.text = I2.Loc.ScriptLocalization.Get("Invite_Friend_Des");
        }
        else if (helpMode == FriendHelpMode.SendStamina)
        {
            title.text = I2.Loc.ScriptLocalization.Get("Send_Stamina_Des");
        }

        topInvite.SetActive(helpMode == FriendHelpMode.Invite);
        topAsk.SetActive(helpMode != FriendHelpMode.Invite && helpMode != FriendHelpMode.SendStamina);
        topSend.SetActive(helpMode == FriendHelpMode.SendStamina);
        title.gameObject.SetActive(true);
        selectAll.SetActive(true);
        warningText.gameObject.SetActive(false);

        bChangeSendToInvite = false;
        bShowPostInvite = false;
        refillGroup.SetActive(helpMode == FriendHelpMode.AskForStamina);
        unlockGroup.SetActive(helpMode == FriendHelpMode.AskForUnlockWorld
                              || helpMode == FriendHelpMode.SendStamina);
        inviteGroup.SetActive(helpMode == FriendHelpMode.Invite);

        checkAllMark.SetActive(true);
    }

    public void RefreshGrid()
    {
        List<object> friendDatas = new List<object>();
        if (helpMode == FriendHelpMode.Invite)
        {
            friendDatas.AddRange(UserSocialManager.Instance.SocialSave.PendingFriendList);
        }
        else
        {
            friendDatas.AddRange(UserSocialManager.Instance.SocialSave.CurrentFriendList);
            // The switch only happens when FB.IsLoggedIn. A logged-out user with no friends keeps
            // the normal layout and gets an empty grid.
            if ( FB.IsLoggedIn &&friendDatas.Count <= 0)
            {
                bChangeSendToInvite = true;
            }
        }
        // shownCount is taken before the loop, so rows created inside it count as new. The hide
        // loop then touches only older rows. With 3 rows and 5 friends, rows 0 to 2 are reused and
        // 2 are created. With 5 rows and 2 friends, rows 0 and 1 are reused and rows 2 to 4 are
        // hidden.
        int shownCount = grid.transform.childCount;
        for (int i = 0; i < friendDatas.Count; i++)
        {

            UICurrentFriend friend = null;
            if (i < shownCount)
            {
                grid.transform.GetChild(i).gameObject.SetActive(true);
                friend = grid.transform.GetChild(i).GetComponent<UICurrentFriend>();
            }
            else
            {
                GameObject friendObj = Instantiate(currentFriendPrefab);
                friendObj.transform.SetParent(grid.transform, false);

                friend = friendObj.GetComponent<UICurrentFriend>();
            }



            // Each entry is read as nested dictionaries: "name", "id" and "picture" then "data"
            // then "url".
            Dictionary<string, object> friendData = friendDatas[i] as Dictionary<string, object>;
            var name = friendData["name"] as string;

            Dictionary<string, object> picture = friendData["picture"] as Dictionary<string, object>;
            Dictionary<string, object> data = picture["data"] as Dictionary<string, object>;
            var url = data["url"] as string;
            
            var id = friendData["id"] as string;

            friend.UpdateInformation(name, url, id);
        }

        for (int i = friendDatas.Count; i < shownCount; i++)
        {
            grid.transform.GetChild(i).gameObject.SetActive(false);
        }

        if (bChangeSendToInvite)
        {
            refillGroup.SetActive(false);
            unlockGroup.SetActive(false);
            inviteGroup.SetActive(true);
            warningText.gameObject.SetActive(true);
            title.gameObject.SetActive(false);
            selectAll.SetActive(false);
        }

    }

    public void ToggleCheckAll()
    {
        // The mark's new state is copied to the check mark of every active row, while hidden rows
        // keep theirs.
        if (checkAllMark.activeInHierarchy)
        {
            checkAllMark.SetActive(false);
        }
        else
        {
            checkAllMark.SetActive(true);
        }
        UICurrentFriend[] friends = grid.GetComponentsInChildren<UICurrentFriend>();
        foreach (UICurrentFriend friend in friends)
        {
            if (!friend.gameObject.activeInHierarchy)
            {
                continue;
            }
            friend.checkMark.gameObject.SetActive(checkAllMark.activeInHierarchy);
        }
        
    }

    public void SendRequest()
    {
        // In the switched layout the button means "go invite". The popup closes and PostClose
        // reopens it in Invite mode.
        if (bChangeSendToInvite)
        {
            bShowPostInvite = true;
            Close();
            return;
        }
        List<string> friendIds = new List<string>();
        UICurrentFriend[] friends = grid.GetComponentsInChildren<UICurrentFriend>();
        foreach (UICurrentFriend friend in friends)
        {
            if (!friend.gameObject.activeInHierarchy)
            {
                continue;
            }
            if (friend.checkMark.gameObject.activeInHierarchy)
            {
                string id = friend.GetFriendFacebookID();
                if (!string.IsNullOrEmpty(id))
                {
                    friendIds.Add(id);
                }
            }
        }


        // With nothing checked, the popup closes without any network call.
        if (friendIds.Count <= 0)
        {
            Close();
            return;
        }

        // Both ask modes add the ids to the social save and save it before closing. SendStamina
        // only grants. Invite sends invites and leaves the popup open.
        if (helpMode == FriendHelpMode.AskForStamina)
        {
            NetworkHost.Instance.FacebookRequestStamina(friendIds);
            UserSocialManager.Instance.SocialSave.RequestStaminaFacebookIds.AddRange(friendIds);
            UserSocialManager.Instance.SocialSave.Save();
            Close();
        }
        else if (helpMode == FriendHelpMode.AskForUnlockWorld)
        {
            NetworkHost.Instance.FacebookRequestUnlock(friendIds, worldIndex + 2);
            UserSocialManager.Instance.SocialSave.RequestUnlockFacebookIds.AddRange(friendIds);
            UserSocialManager.Instance.SocialSave.Save();
            Close();
        }
        else if (helpMode == FriendHelpMode.SendStamina)
        {
            NetworkHost.Instance.FacebookGrantStamina(friendIds);
            Close();
        }
        else
        {
            NetworkHost.Instance.InviteFriends(friendIds);
        }

    }

    public override void PostClose()
    {
        // After the close finishes, input is blocked and, after 0.2 s, the Invite view opens from
        // GameMain in the puzzle scene or from GameMenuMain in any other scene. Input is then
        // unblocked.
        base.PostClose();
        if (bShowPostInvite)
        {
            CitrusEventManager.instance.Raise(new BlockUserInput(true));
            UnityTimer.Start(UnityScene.GetCurrentScene(), 0.2f, () =>
                {
                    if (UnityScene.GetCurrentScene().CurrentSceneType == UnityScene.SceneType.GamePuzzleMain)
                    {
                        GameMain.Instance.ShowFriendHelpView(FriendHelpMode.Invite, 0);
                    }
                    else
                    {
                        GameMenuMain.Instance.ShowFriendHelpView(FriendHelpMode.Invite, 0);
                    }
                    CitrusEventManager.instance.Raise(new BlockUserInput(false));
                });
        }
    }

	
}
