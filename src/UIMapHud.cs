using UnityEngine;

/// <summary>
/// The map's heads-up display: holds the resource bar at the top of the map.
/// </summary>
public class UIMapHud : MonoBehaviour
{
    public UIResourceTopMenu topMenu;
}
