/*
 * Turns on the exit effect for a block whose telepot state is Out and the entry effect otherwise;
 * neither is turned off here.
 */
using UnityEngine;
using UnityEngine.UI;

public class GamePuzzleTelepotBlock : MonoBehaviourEx
{
	[SerializeField]
	private GameObject FXIn;
	[SerializeField]
	private GameObject FXOut;

	public void Setup(PuzzleBlockInstance BlockInstance)
	{
		if (BlockInstance.SceneBlock.TelepotState == GamePuzzleBlock.Telepot.Out) {
			FXOut.SetActive (true);
		} else {
			FXIn.SetActive (true);
		}
	}
}
