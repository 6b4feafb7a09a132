using UnityEngine;

/// <summary>
/// Base for item indicators. Each subclass reports the item type it stands for.
/// </summary>
public abstract class PuzzleIndicate : MonoBehaviourEx
{
	
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
		
	}

	public abstract PuzzleNodeInstance.ItemType ItemType ();

}
