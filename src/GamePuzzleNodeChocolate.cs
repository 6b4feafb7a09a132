/*
 * Plain puzzle node that adds nothing to the base node's behaviour.
 */
using UnityEngine;

public class GamePuzzleNodeChocolate : GamePuzzleNode
{

}
