using UnityEngine;

/// <summary>
/// The kitchen screen GameKitchenMain and the recipe list point at; it holds no logic of its own.
/// </summary>
public class UIKitchen : MonoBehaviourEx
{
}
