/*
 * A skill state view that runs only the base per-frame update.
 */
using UnityEngine;

public class GamePuzzleStateSkillRecover : GamePuzzleStateSkill {

	protected override void Update()
	{
		base.Update ();
	}

}
