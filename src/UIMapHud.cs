using UnityEngine;

/// <summary>
/// The map's heads-up display: holds the resource bar at the top of the map, and keeps the lives
/// recovering while the map is up.
/// </summary>
public class UIMapHud : MonoBehaviour
{
    public UIResourceTopMenu topMenu;

    void Update()
    {
        UserStatusManager.Instance.CheckUpdateStamina();
    }
}
