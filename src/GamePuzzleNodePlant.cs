/*
 * Shows a plant node with hit points as one of two child layouts, chosen by whether the item is
 * V1. Reset picks the layout, records the starting HitPoint as MaxHp and sets which children of
 * the plant object, the animator's grandparent, are visible. Update turns lost hit points into the
 * animator's IdlePower. The final pop and the dead-state callback then reveal the last two of
 * those children on timers.
 */
using UnityEngine;
using UnityEngine.UI;
using CitrusFramework;

public class GamePuzzleNodePlant : GamePuzzleHPNode
{
	[SerializeField]
	private AudioClip SFXHPDown;

	[SerializeField]
	private AudioClip MonkeyMove;

	[SerializeField]
	private AudioClip BananaGet;

	int MaxHp;

	Animator mAnimator;

	int mLastPower = 0;

	Canvas highlightCanvas;

	/// <summary>
	/// Left empty, so the base Start does not run.
	/// </summary>
	protected override void Start () {
	}

	protected override string GetPoppingEffName ()
	{
		return (NodeInstance.Item != PuzzleNodeInstance.ItemType.V1 ? "FX_PuzzlenodeplantH" : "FX_PuzzlenodeplantV");
	}

	/// <summary>
	/// Pops only when HitPoint is already 0. With HitPoint 2, two pops damage it to 0, and the
	/// third shows just the last child of the plant and runs the base pop.
	/// </summary>
	public override void DoPop() {
		if (NodeInstance.HitPoint > 0) {
			NodeInstance.DoDamage (1);

			FSM.DoIdle ();
		} else {
			var plant = mAnimator.transform.parent.parent;

			for (int i = 0; i < plant.childCount; i++) {
				plant.GetChild (i).gameObject.SetActive (i == plant.childCount - 1);
			}

			base.DoPop ();
		}
	}

	protected override void ResetSize() {
		TransformUtility.FullInGridCell (transform as RectTransform);
		(transform as RectTransform).pivot = new Vector2 (0.5f, 0);
	}

	/// <summary>
	/// Idle only if the base agrees and animator layer 0 is in one of the four listed states.
	/// </summary>
	public override bool IsIdle() {
		return base.IsIdle () && (
			mAnimator.GetCurrentAnimatorStateInfo(0).IsName("idle1") ||
			mAnimator.GetCurrentAnimatorStateInfo(0).IsName("idle2") ||
			mAnimator.GetCurrentAnimatorStateInfo(0).IsName("idle3") ||
			mAnimator.GetCurrentAnimatorStateInfo(0).IsName("houziok")
		);
	}

	public override void OnDeadAnimatorStateEnter ()
	{
		base.OnDeadAnimatorStateEnter ();

		var plant = mAnimator.transform.parent.parent;

		// In the horizontal layout the hide runs at 0.45 s, before the hole at 0.5 s; V1 reverses
		// the order, at 0.15 s and 0.25 s.
		float holeDelay = 0.5f;
		float hideDelay = 0.45f;

		if (NodeInstance.Item == PuzzleNodeInstance.ItemType.V1) {
			holeDelay = 0.15f;
			hideDelay = 0.25f;
		}

		UnityTimer.Start (GameMain.Instance, holeDelay, delegate {
			plant.GetChild (plant.childCount - 2).gameObject.SetActive (true);
		});

		UnityTimer.Start (GameMain.Instance, hideDelay, delegate {
			plant.GetChild (plant.childCount - 3).gameObject.SetActive (false);
			if (highlightCanvas != null) {
				// Lower rows get lower sorting orders: y 3 gives 17, y 5 gives 15.
				highlightCanvas.sortingOrder = 20 - NodeInstance.StayingBlock.Coord.y;
			}

			Singleton<GameSoundManager>.Instance.Play (BananaGet, 0.1f, 
				true, GameSoundManager.SFXPriority.Kickable, GameSoundManager.SFXSourceType.Basic);
		});
	}

	protected override void Update() {
		base.Update ();

		if (NodeInstance != null && mAnimator != null) {
			// For example, MaxHp 3 and HitPoint 1 give power 2; the move sound plays once per
			// change in power.
			int power = MaxHp - NodeInstance.HitPoint;

			mAnimator.SetInteger ("IdlePower", power);

			if (power != mLastPower) {
				Singleton<GameSoundManager>.Instance.Play (MonkeyMove, 0.1f, 
					true, GameSoundManager.SFXPriority.Kickable, GameSoundManager.SFXSourceType.Basic);
			}

			mLastPower = power;
		}
	}

	public override void Reset() {
		base.Reset ();
		GetComponent<Image> ().enabled = false;

		bool isVertical = (NodeInstance.Item == PuzzleNodeInstance.ItemType.V1);

		transform.GetChild (0).gameObject.SetActive (!isVertical);
		transform.GetChild (1).gameObject.SetActive (isVertical);

		mAnimator = (!isVertical ? transform.GetChild (0) : transform.GetChild (1)).GetComponentInChildren<Animator> (true);
		highlightCanvas = mAnimator.GetComponentInChildren<Canvas> ();
		MaxHp = NodeInstance.HitPoint;
		// Starts at 0 to match power at full hit points, so no sound plays on the first frame.
		mLastPower = 0;

		var plant = mAnimator.transform.parent.parent;

		// All but the last two children are shown; those two stay hidden until DoPop and
		// OnDeadAnimatorStateEnter reveal them.
		for (int i = 0; i < plant.childCount - 2; i++) {
			plant.GetChild (i).gameObject.SetActive (true);
		}

		plant.GetChild (plant.childCount - 1).gameObject.SetActive (false);
		plant.GetChild (plant.childCount - 2).gameObject.SetActive (false);
	}
}
