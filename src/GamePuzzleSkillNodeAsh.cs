/*
 * Declares a node type with no members beyond those of GamePuzzleNode.
 */
using UnityEngine;

public class GamePuzzleSkillNodeAsh : GamePuzzleNode {

}
