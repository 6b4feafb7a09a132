using UnityEngine;

/// <summary>
/// Hides the Root object when Close is called, usually from a button.
/// </summary>
public class PopUpMenu : MonoBehaviourEx {
	#region member variable

	[SerializeField]
	private GameObject Root;

    #endregion

    #region member function
    // Use this for initialization
    void Start () {

	}
	
	// Update is called once per frame
	void Update () {
	
	}

    public void Close()
    {
        Root.SetActive(false);
    }

	#endregion
}
