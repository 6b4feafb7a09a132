/*
 * Declares a puzzle node type that only inherits from GamePuzzleNode.
 */
using UnityEngine;

public class GamePuzzleSkillNodeWaterGun : GamePuzzleNode {

}
