/*
 * Friend list row. SetFriend stores the friend id and rank, shows the Facebook mark, and fills the
 * name, star, level and activity texts, or hides the first child when the friend is null. Select
 * mode shows a select button. Each toggle flips the local selected flag, shows or hides a check
 * picture, and passes the friend id to GameFriendMain.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class UIMenuFriendItem : MonoBehaviourEx 
{
    public string udid;
    public int index;
    public Image img;
    public Transform fbImg;
    public Transform nameText;
    public Transform totalStarNum;
    public Transform mainLevel;
    public Transform activeTime;
    public GameObject selectBtn;
    public Transform aRank;
    public Transform bRank;
   
#pragma warning disable 649
    public List<Sprite> rankPics;
#pragma warning restore 649

    bool isSelect;

    public void SetFriend(string id,FriendInfo friend,int rank,bool isFB = false)
    {
        udid = id;
        index = rank;
        fbImg.gameObject.SetActive(isFB);
        // The rank number is written into the bRank text.
        UIUtility.SetText(bRank, rank.ToString());
        SetFriendInfo(friend);
    }

    private void SetFriendInfo(FriendInfo friend)
    {
        if (friend == null)
        {
            // A null friend hides only the first child, so the row object and its rank text
            // remain.
            transform.GetChild(0).gameObject.SetActive(false);
            return;
        }
        transform.GetChild(0).gameObject.SetActive(true);
        UIUtility.SetText(nameText, friend.Name);
        UIUtility.SetText(totalStarNum, friend.TotalStar, false);
        UIUtility.SetText(mainLevel, friend.Progress,false);
        UIUtility.SetText(activeTime, friend.ActiveTime);
    }

    /// <summary>
    /// Leaving select mode also clears the check picture, and a selected row is unselected in
    /// GameFriendMain too.
    /// </summary>
    public void SetSelect(bool beginSelect)
    {
        selectBtn.SetActive(beginSelect);
        if (!beginSelect && isSelect)
            OnSelectBtn();
        if (!beginSelect)
            showCheckPic(false);
    }

    public void OnSelectBtn()
    {
        // ChangeSelectFriend gets only the id, not the new state, so the row and GameFriendMain
        // stay in step only when each toggle goes through this method.
        isSelect = !isSelect;
        showCheckPic(isSelect);
        GameFriendMain.Instance.ChangeSelectFriend(udid);
    }

    void showCheckPic(bool show)
    {
        // Uses the first Image under selectBtn other than the button's own, found even while hidden.
        System.Array.Find(selectBtn.GetComponentsInChildren<Image>(true), i => i.gameObject != selectBtn).gameObject.SetActive(show);
    }
}
