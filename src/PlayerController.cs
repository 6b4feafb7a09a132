/*
 * Tracks left-button drags into an InputEvent. A press claims the shared InputEvent.FocusMono;
 * while held, the latest position is stored only if this still has focus, and release clears focus
 * and resets the drag.
 */
using UnityEngine;

public class PlayerController : MonoBehaviourEx {

  private InputEvent mInput = new InputEvent();
  void Start() {
  }

  // Update is called once per frame
  void Update() {
    if (Input.GetMouseButtonDown(0)) {
      OnTouchStart();
    }
    if (Input.GetMouseButton(0) && InputEvent.FocusMono == this) {
      mInput.DragLast = Input.mousePosition;
    }

    if (Input.GetMouseButtonUp(0) && InputEvent.FocusMono == this) {
      OnTouchEnd();
    }
  }

  private void OnTouchStart() {
    InputEvent.FocusMono = this;
    mInput.DragBegin = Input.mousePosition;
    mInput.DragLast = mInput.DragBegin;
  }

  private void OnTouchEnd() {
    InputEvent.FocusMono = null;
    mInput.Reset();
  }
}
