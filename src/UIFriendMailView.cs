/*
 * Lists friend request mail from SocialSave.RequestsList and switches between an empty group and a
 * list group. It rebuilds on every enable and on each UpdateMailEvent. The empty check runs before
 * entries are purged, so it uses the count before removal.
 */
using UnityEngine;
using System.Collections.Generic;
using CitrusFramework;
using UnityEngine.UI;

public class UIFriendMailView : MonoBehaviour
{
    public GameObject nonEmptyGroup;
    public GameObject emptyGroup;

    public GameObject mailItemPrefab;
    public Transform grid;

    void Start()
    {
    }

    void Update()
    {
    }

    void OnEnable()
    {
        UpdateView();
        CitrusEventManager.instance.AddListener<UpdateMailEvent>(OnUpdateMailEvent);
    }

    void OnDisable() 
    {
        CitrusEventManager.instance.RemoveListener<UpdateMailEvent>(OnUpdateMailEvent);
    }

   
    void OnUpdateMailEvent(UpdateMailEvent e)
    {
        UpdateView();
    }

    void UpdateView()
    {
        bool bEmpty = UserSocialManager.Instance.SocialSave.RequestsList.Count == 0;
        UpdateGroup(bEmpty);
        if (!bEmpty)
        {
            UpdateGrid();
        }
    }

    public void UpdateGroup(bool bEmpty)
    {
        nonEmptyGroup.SetActive(!bEmpty);
        emptyGroup.SetActive(bEmpty);
    }

   
    void UpdateGrid()
    {
        int shownCount = grid.childCount;
        int N = UserSocialManager.Instance.SocialSave.RequestsList.Count;

        // Entries without "from" are deleted on the server and hidden. They are only removed from
        // RequestsList after the loop, so index i keeps matching both the list and the grid row
        // while iterating.
        List<object> requestsToDelete = new List<object>();
        for (int i = 0; i < N; i++)
        {
            object data = UserSocialManager.Instance.SocialSave.RequestsList[i];
            var requestData = data as Dictionary<string, object>;
            if (!requestData.ContainsKey("from"))
            {
				var id = requestData["id"] as string;
                NetworkHost.Instance.DeleteMessage(id, false);
                requestsToDelete.Add(data);
                if (i < shownCount)
                    grid.GetChild(i).gameObject.SetActive(false);
                continue;
            }
            // Rows are matched to requests by index. An existing row is reused and shown. A
            // missing one is created from mailItemPrefab.
            UIMailItem mail = null;
            if (i < shownCount)
            {
                mail = grid.GetChild(i).GetComponent<UIMailItem>();
                mail.gameObject.SetActive(true);
            }
            else
            {
                GameObject mailObj = Instantiate(mailItemPrefab);
                TransformUtility.SetParent(mailObj.transform, grid, false);
                mail = mailObj.GetComponent<UIMailItem>();
            }
            mail.UpdateInformation(data);
        }

		for (int i = 0; i < requestsToDelete.Count; ++i)
		{
			UserSocialManager.Instance.SocialSave.RequestsList.Remove(requestsToDelete[i]);
		}
		requestsToDelete.Clear();

        // N is the count before removal, so only rows past the original request count are hidden
        // here.
        for (int i = N; i < shownCount; i++)
        {
            grid.GetChild(i).gameObject.SetActive(false);
        }
    }
}
