/*
 * Reuses GamePuzzleNodeCake unchanged under its own type, adding no members.
 */
using UnityEngine;

public class GamePuzzleNodePropBlocker : GamePuzzleNodeCake
{
	
}
