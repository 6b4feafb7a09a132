/*
 * Shows one of two child visuals depending on the fence's life. On death it flies to the game's
 * lock position when one is given, then notifies the game and destroys itself; otherwise it falls
 * back to the base death.
 */
using UnityEngine;

public class GamePuzzleStateFence : GamePuzzleState {

	public void Awake()
	{
	}

	protected override void Update()
	{
		if(State == null)
			return;
		
		// Child 0 is shown while Life is above 1, and child 1 at 1 or below.
		transform.GetChild(0).gameObject.SetActive(State.Life > 1);
		transform.GetChild(1).gameObject.SetActive(State.Life <= 1);
		base.Update ();
	}

	protected override void OnDead()
	{
		Vector3 lPos;
		if(GameMain.Instance.GetLockPosition(out lPos))
		{
			// Clearing State keeps Update away from this object during the flight.
			State = null;
			GameMain.Instance.PreFenceDropOut();
			GameMain.Instance.FlyToTarget(lPos, transform, () =>
				{
					GameMain.Instance.OnFencePopped();
					Destroy(gameObject);
				});

		}
		else
		{
			base.OnDead();
		}
	}
}
