using UnityEngine;

/// <summary>
/// Indicator for the All item.
/// </summary>
public class PuzzleIndicateAll : PuzzleIndicate {

	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	public override PuzzleNodeInstance.ItemType ItemType()
	{
		return PuzzleNodeInstance.ItemType.All;
	}
}
