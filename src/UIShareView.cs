using UnityEngine;
using UnityEngine.UI;
using CitrusFramework;

/// <summary>
/// Share prompt after a level: a new best on the level, or a friend's score beaten. Leaving without
/// sharing raises ShareFinishedEvent itself, so the game continues either way.
/// </summary>
public class UIShareView : UIMoveAnimationView
{
    [SerializeField] Text levelText;
    [SerializeField] Text friendName;
    [SerializeField] Image friendImage;

    private FacebookShareMode mMode = FacebookShareMode.None;
    private int mLevelId;
    private string mFriendName = string.Empty;

    public void SetUpInformation(int levelId)
    {
        mMode = FacebookShareMode.PassLevel;
        mLevelId = levelId;
        mFriendName = string.Empty;
        if (levelText != null)
            levelText.text = "Level " + levelId;
    }

    public void SetUpDefeatFriendInformation(int levelId)
    {
        SetUpInformation(levelId);
        mMode = FacebookShareMode.PassFriend;

        FriendScore friend = Singleton<RankUtility>.Instance.GetDefeatedFriendScore();
        if (friend != null)
        {
            mFriendName = friend.Name;
            if (friendName != null)
                friendName.text = friend.Name;
            if (friendImage != null && !string.IsNullOrEmpty(friend.Image))
                Singleton<NetworkHost>.Instance.StartCoroutine(Singleton<NetworkHost>.Instance.UpdateImage(friend.Image, friendImage, false, string.Empty));
        }
    }

    /// <summary>
    /// NetworkHost raises ShareFinishedEvent once the share is done.
    /// </summary>
    public void Share()
    {
        base.Close();
        Singleton<NetworkHost>.Instance.TryToShare(mMode, mLevelId, 0, mFriendName);
    }

    public override void Close()
    {
        base.Close();
        CitrusEventManager.instance.Raise(new ShareFinishedEvent(mMode));
    }
}
