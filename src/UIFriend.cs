using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class UIFriend : MonoBehaviourEx
{

    public Image img;
    public Text nameText;
    public Text gameScore;
    public Transform aRank;
    public Transform bRank;
    public List<Sprite> rankPics;

    void Start()
    {

    }

    /// <summary>
    /// A null friend leaves the previous icon and name in place.
    /// </summary>
    void SetFriendInfo(FriendInfo friend)
    {
        if (friend != null)
        {
            img.sprite = UIUtilityManager.GetUserSprite(friend.Icon);
            nameText.text = friend.Name;
        }
    }

    public void SetFriend(string id, FriendInfo friend, string scoreNum, int rank)
    {
        gameScore.text = scoreNum;
        // rank must be at least 1. Ranks up to rankPics.Count use rankPics[rank - 1]. For example,
        // with 3 pictures, rank 4 to 30 shows the number and more than 30 shows "UnRanked".
        bool bA = rank <= rankPics.Count;
        aRank.gameObject.SetActive(bA);
        bRank.gameObject.SetActive(!bA);

        if (bA)
        {
            UIUtility.SetImage(aRank, rankPics[rank - 1], false);
        }
        else
        {
            if (rank <= 30)
            {
                UIUtility.SetText(bRank, rank.ToString());
            }
            else
            {
                UIUtility.SetText(bRank, "UnRanked");
            }
        }
        SetFriendInfo(friend);
    }
}
