/*
 * Base class for skill state views; SkillState is null unless State is a PuzzleStateSkill.
 */
using UnityEngine;

public abstract class GamePuzzleStateSkill : GamePuzzleState {

	public PuzzleStateSkill SkillState{get{return State as PuzzleStateSkill;}}

}
