using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The friend list: keeps which friends (by udid) are selected in it.
/// </summary>
public class GameFriendMain : MonoBehaviour
{
    [HideInInspector]
    public List<string> SelectedFriends = new List<string>();

    private static GameFriendMain mSelf;
    public static GameFriendMain Instance
    {
        get
        {
            if (mSelf == null)
            {
                mSelf = GameObject.FindObjectOfType<GameFriendMain>();
            }
            return mSelf;
        }
    }

    void Awake()
    {
        mSelf = this;
    }

    /// <summary>
    /// Each tap on a row toggles that friend's selection.
    /// </summary>
    public void ChangeSelectFriend(string udid)
    {
        if (SelectedFriends.Contains(udid))
            SelectedFriends.Remove(udid);
        else
            SelectedFriends.Add(udid);
    }
}
