/*
 * Base node that also takes drag events, handled with an empty method.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class GamePuzzleNodeDrag : GamePuzzleNode, IDragHandler
{
    public void OnDrag(PointerEventData eventData)
    {
    }
}
