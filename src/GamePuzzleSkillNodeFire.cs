/*
 * Declares an empty GamePuzzleNode subclass used as its own node type.
 */
using UnityEngine;

public class GamePuzzleSkillNodeFire : GamePuzzleNode {

}
