/*
 * Writes the helmet state's Hp as text on this object every frame.
 */
using UnityEngine;

public class GamePuzzleStateHelmet : GamePuzzleStateSkill {

	// Use this for initialization
	void Start () 
	{
		
	}

	protected override void Update()
	{
		PuzzleStateHelmet lHelmet = State as PuzzleStateHelmet;
		UIUtility.SetText(transform, lHelmet.Hp.ToString());
		base.Update ();
	}

}
