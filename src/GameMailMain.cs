using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The mail tab of the map's right column: its views are hidden when the column closes.
/// </summary>
public class GameMailMain : MonoBehaviour
{
    //! Mail views (friend mail, system notices)
    public List<GameObject> Views = new List<GameObject>();

    private static GameMailMain mSelf;
    public static GameMailMain Instance
    {
        get
        {
            if (mSelf == null)
            {
                mSelf = GameObject.FindObjectOfType<GameMailMain>();
            }
            return mSelf;
        }
    }

    void Awake()
    {
        mSelf = this;
    }

    public void HideAllViews()
    {
        foreach (GameObject view in Views)
        {
            if (view != null)
                view.SetActive(false);
        }
    }
}
