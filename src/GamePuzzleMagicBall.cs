/*
 * Node type that adds no behaviour beyond the base puzzle node.
 */
using UnityEngine;
using DG.Tweening;
using CitrusFramework;

public class GamePuzzleMagicBall : GamePuzzleNode 
{
}
