/*
 * A puzzle node type that adds nothing to GamePuzzleNode.
 */
using UnityEngine;

public class GamePuzzleSkillNodeBlocker : GamePuzzleNode {

}
