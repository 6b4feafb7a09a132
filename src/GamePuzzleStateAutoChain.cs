/*
 * A GamePuzzleState subtype that adds nothing; all behaviour is inherited.
 */
using UnityEngine;

public class GamePuzzleStateAutoChain : GamePuzzleState
{

}
