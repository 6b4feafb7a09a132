using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using CitrusFramework;

/// <summary>
/// One Facebook app request in the mail list: sender, picture and message, and an accept button.
/// Accepting answers by the request's object and action type: a life sent is collected, a life
/// asked for is sent back, an unlock asked for is granted. The request is then deleted.
/// </summary>
public class UIMailItem : MonoBehaviour
{
    public Text fromName;
    public Text message;
    public Image image;

    private Dictionary<string, object> mRequest;

    /// <summary>
    /// request is an apprequest dictionary (id, from, message, created_time, action_type, data,
    /// object).
    /// </summary>
    public void UpdateInformation(object request)
    {
        mRequest = request as Dictionary<string, object>;
        if (mRequest == null)
            return;

        Dictionary<string, object> from = mRequest.ContainsKey("from") ? mRequest["from"] as Dictionary<string, object> : null;
        if (fromName != null)
            fromName.text = from != null && from.ContainsKey("name") ? from["name"] as string : string.Empty;
        if (message != null)
            message.text = mRequest.ContainsKey("message") ? mRequest["message"] as string : string.Empty;
        // The sender's picture comes from the Facebook friend list, as on the map.
        object friend = null;
        if (image != null && from != null && from.ContainsKey("id")
            && UserSocialManager.Instance.SocialSave.CurrentFriendDictionary.TryGetValue(from["id"] as string, out friend))
        {
            var picture = (friend as Dictionary<string, object>)["picture"] as Dictionary<string, object>;
            string url = (picture["data"] as Dictionary<string, object>)["url"] as string;
            Singleton<NetworkHost>.Instance.StartCoroutine(Singleton<NetworkHost>.Instance.UpdateImage(url, image, false, string.Empty));
        }
    }

    public void Accept()
    {
        if (mRequest == null)
            return;

        string id = mRequest["id"] as string;
        string type = mRequest.ContainsKey("action_type") ? mRequest["action_type"] as string : string.Empty;
        Dictionary<string, object> obj = mRequest.ContainsKey("object") ? mRequest["object"] as Dictionary<string, object> : null;
        string objectId = obj != null ? obj["id"] as string : string.Empty;
        Dictionary<string, object> from = mRequest.ContainsKey("from") ? mRequest["from"] as Dictionary<string, object> : null;
        string fromId = from != null ? from["id"] as string : string.Empty;

        bool bAddStamina = false;
        if (objectId == NetworkHost.staminaID)
        {
            // NetworkHost asks for lives with "send" and gives them with "askfor".
            if (type == "askfor")
                bAddStamina = true;
            else if (!string.IsNullOrEmpty(fromId))
                Singleton<NetworkHost>.Instance.FacebookGrantStamina(new List<string> { fromId });
        }
        // Unlock help is counted by NetworkHost when the requests are read; accepting only clears it.

        Singleton<NetworkHost>.Instance.DeleteMessage(id, bAddStamina);
        UserSocialManager.Instance.SocialSave.RequestsList.Remove(mRequest);
        mRequest = null;
        CitrusEventManager.instance.Raise(new UpdateMailEvent());
    }
}
