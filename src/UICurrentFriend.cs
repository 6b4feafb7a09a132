using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Row for a current Facebook friend with name, picture and a toggleable check mark.
/// </summary>
public class UICurrentFriend : MonoBehaviour
{
    public Text name;
    public Image image;
    public Image checkMark;
    private string facebookID;

    public string GetFriendFacebookID()
    {
        return facebookID;
    }

    public void ToggleCheckMark()
    {
        checkMark.gameObject.SetActive(!checkMark.gameObject.activeSelf);
    }

    public void UpdateInformation(string friendName, string picture, string friendID)
    {
        name.text = friendName;
        // The picture loads on NetworkHost, so it keeps loading if this row is hidden.
        CitrusFramework.Singleton<NetworkHost>.Instance.StartCoroutine(CitrusFramework.Singleton<NetworkHost>.Instance.UpdateImage(picture, image, false, string.Empty));
        facebookID = friendID;
    }
}
