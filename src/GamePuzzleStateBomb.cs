/*
 * Shows the bomb's remaining count, Life minus Counter, every frame, and plays a hit sound
 * whenever that count changes.
 */
using UnityEngine;

public class GamePuzzleStateBomb : GamePuzzleState {

	[SerializeField]
	protected AudioClip SFXHPDown;
	/// <summary>
	/// Last shown count, seeded in Start so the first frame plays no sound.
	/// </summary>
	int mCount;
	// Use this for initialization
	void Start () 
	{
		mCount = State.Life - State.Counter;
	}

	protected override void Update()
	{
		int lResult = State.Life - State.Counter;
		if(lResult != mCount)
		{
			GameSoundManager.Instance.Play(SFXHPDown, 0.1f, true, GameSoundManager.SFXPriority.Kickable);
			mCount = lResult;
		}
		UIUtility.SetText(transform, lResult.ToString());
		base.Update ();
	}

}
