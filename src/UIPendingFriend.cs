/*
 * Pending friend row that shows a name, loads a picture into the image through a NetworkHost
 * coroutine, and keeps the invite id for later reads. The check mark is toggled by hand.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIPendingFriend : MonoBehaviour
{

    public Text name;
    public Image image;
    public Image checkMark;
    private string inviteID;

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    public string GetInviteID()
    {
        return inviteID;
    }

    public void ToggleCheckMark()
    {
        // activeInHierarchy is false while any parent is inactive, so a hidden row's mark is
        // treated as off and gets switched on.
        if (checkMark.gameObject.activeInHierarchy)
        {
            checkMark.gameObject.SetActive(false);
        }
        else
        {
            checkMark.gameObject.SetActive(true);
        }
    }

    public void UpdateInformation(string friendName, string picture, string friendID)
    {
        name.text = friendName;
        // The coroutine runs on NetworkHost, so disabling this row does not stop the picture load.
        CitrusFramework.Singleton<NetworkHost>.Instance.StartCoroutine(CitrusFramework.Singleton<NetworkHost>.Instance.UpdateImage(picture, image, false, string.Empty));
        inviteID = friendID;
    }
}
