/*
 * A node type with no members of its own beyond GamePuzzleNode.
 */
using UnityEngine;

public class GamePuzzleSkillNodeFrozen : GamePuzzleNode {

}
