/*
 * On death, flies the jam to the game's jam position when one is given, then notifies the game and
 * destroys itself; otherwise it uses the base death.
 */
using UnityEngine;

public class GamePuzzleStateJam : GamePuzzleState {

	public void Awake()
	{
	}
	
	protected override void OnDead()
	{
		Vector3 lPos;
		if(GameMain.Instance.GetJamPosition(out lPos))
		{
			State = null;
			GameMain.Instance.PreJamDropOut();
			GameMain.Instance.FlyToTarget(lPos, transform, () =>
				{
					GameMain.Instance.OnJamPopped();
					Destroy(gameObject);
				});
			
		}
		else
		{
			base.OnDead();
		}
	}
}
