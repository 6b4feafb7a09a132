/*
 * Relays Animator state callbacks to the serialized puzzle node: dead-state entry goes to the
 * node, pop requests to its FSM.
 */
using UnityEngine;

//掛在九宮格底板道具棋子物件
public class GameNodeAnimatorPopper : MonoBehaviour
{
    [SerializeField]
    private GamePuzzleNode Node;

	void Start () {
	}
	
	void Update () {
	}

    public void OnDeadStateEnter()
    {
        Node.OnDeadAnimatorStateEnter();
    }

    public void PopNode()
    {
        Node.FSM.DoPop();
    }
}
