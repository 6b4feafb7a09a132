/*
 * A GamePuzzleNode subtype with no members; all behaviour is inherited.
 */
using UnityEngine;
using UnityEngine.UI;

public class GamePuzzleNodeUniversal : GamePuzzleNode
{
}
