/*
 * Shows "Poi" followed by the skill's remaining value every frame.
 */
using UnityEngine;

public class GamePuzzleStateSkillPoison : GamePuzzleStateSkill {

	protected override void Update()
	{
		UIUtility.SetText(transform, "Poi " + SkillState.Remaining());
		base.Update ();
	}

}
