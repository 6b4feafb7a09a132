/*
 * Holds one drag's state: start, latest and end positions, a time stamp, a moved flag and its main
 * axis. The static FocusMono marks which behaviour owns the touch; Reset leaves it alone.
 */
using UnityEngine;

public class InputEvent {
	public static MonoBehaviour FocusMono;

	public enum MovingAxis {
		None = 0,
		Horizental = 1,
		Verticle = 2,
	}

	public Vector3 DragBegin = Vector3.zero;
	public Vector3 DragLast = Vector3.zero;
	public Vector3 DragEnded = Vector3.zero;
	public float DragStamp = 0f;
	public bool Moved;
	public MovingAxis MainAxis = MovingAxis.None;

	public InputEvent() {
	}

	public void Reset() {
		DragBegin = Vector3.zero;
		DragEnded = Vector3.zero;
		DragLast = Vector3.zero;
		DragStamp = 0f;
		Moved = false;
		MainAxis = MovingAxis.None;
	}
}
