/*
 * Drives a mole node on the board. Each pop costs it one hit point and makes it faint. Repeated
 * MoleGoGo calls count it back to health and, once enough healthy calls pass, make it act by
 * stealing neighbouring nodes. Two counters carry the state: MoleHittedCounter counts calls since
 * the last pop, and MoleActCounter counts healthy calls since the last act or pop. Update maps
 * those counters onto the animator and faint marker every frame. Act locks its chosen targets at
 * once but pulls them in later on timers.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using System;
using CitrusFramework;

public class GamePuzzleNodeMole : GamePuzzleNode
{

	[SerializeField]
	private AudioClip SFXSuck;

	[SerializeField]
	private AudioClip SFXFaint;

	[SerializeField]
	private GameObject Faint;

	protected Animator mAnimator;

	/// <summary>
	/// Act fires when MoleActCounter goes above this, so after a reset to 0 a healthy mole acts on
	/// its fourth counted MoleGoGo call.
	/// </summary>
	const int MoleGo = 3;

	/// <summary>
	/// The value MoleHittedCounter must reach for the mole to count as recovered; below it,
	/// IsInjured is true.
	/// </summary>
	const int MoleRecover = 4;

	const int MoleHitPoint = 2;

	bool bCanBePoppedLastTime = true;

	int mLastIdlePower = 1;

	public	int MoleActCounter = 1;
	/// <summary>
	/// Starts at 5, above MoleRecover, so a fresh mole is healthy; DoPop sets it to 0.
	/// </summary>
	int	MoleHittedCounter = 5;

	public override void Reset ()
	{
		base.Reset ();

		mAnimator = GetComponentInChildren<Animator> (true);
		mAnimator.transform.localScale = Vector3.zero;
		mAnimator.SetInteger ("Kind", GetKind ());

		// The animator stays at zero scale for 0.1 s, then appears at full size.
		UnityTimer.Start(GameMain.Instance, 0.1f, delegate {
			mAnimator.transform.localScale = Vector3.one;
		});

		GetComponent<Image> ().enabled = true;
		GetComponent<Image> ().color = new Color (1, 1, 1, 0f);

		mAnimator.SetInteger ("IdlePower", 1);

		Faint.SetActive (false);

		NodeInstance.HitPoint = MoleHitPoint;
		MoleActCounter = 1;
		MoleHittedCounter = 5;
	}

	public override void DoInit (Callback cb) {
		OnLoadToScene ();
		UnityTimer.Start(GameMain.Instance, 1f, delegate {
			cb();
		});
	}

	/// <summary>
	/// A call made while the node can't be popped is dropped, and so is the next one, because the
	/// flag must be seen true once more first. Trace after a pop, with both counters at 0: hitted
	/// goes 1, 2, 3 while injured. At 4 the mole counts as healthy, act moves to 1 and HitPoint is
	/// restored. The next three calls take act to 2, 3 and 4, and the last of them runs Act.
	/// </summary>
	public void	MoleGoGo() {
		if (!NodeInstance.CanBePopped()) {
			bCanBePoppedLastTime = false;
			return;
		}

		if (!bCanBePoppedLastTime) {
			bCanBePoppedLastTime = true;
			return;
		}

		bCanBePoppedLastTime = true;

		// This is incremented before the IsInjured check, so the call that brings it to
		// MoleRecover already counts as healthy.
		MoleHittedCounter++;

		if (!IsInjured ()) {
			MoleActCounter++;
		}

		// The test is equality, so hit points are restored only on the exact recovery call; later
		// calls climb past MoleRecover without touching them.
		if (MoleHittedCounter == MoleRecover) {

			NodeInstance.HitPoint = MoleHitPoint;

		} else if (MoleActCounter > MoleGo) {
			Act ();
			ResetActCounter ();
		}
			
	}

	public virtual void ResetActCounter() {
		MoleActCounter = 0;
	}

	public virtual int GetKind() {
		return 1;
	}

	public bool IsInjured() {
		return MoleHittedCounter < MoleRecover;
	}

	protected override void Update() {
		base.Update ();

		// Every animator and faint update below runs only when NodeInstance is a
		// PuzzleCharacterNodeMole.
		PuzzleCharacterNodeMole mole = NodeInstance as PuzzleCharacterNodeMole;
		if (mole != null) {
			
			// Idle power is 0 while injured, so the animator shows the faint pose. The faint sound
			// plays once each time the mole faints; a recovery makes the next faint sound again.
			int idlePower = (!IsInjured() ? MoleActCounter : 0);

			mAnimator.SetInteger ("IdlePower", idlePower);

			Faint.SetActive (IsInjured ());

			if (IsInjured () && idlePower != mLastIdlePower) {
				Singleton<GameSoundManager>.Instance.Play (SFXFaint, 0.1f, true,
					GameSoundManager.SFXPriority.Kickable, GameSoundManager.SFXSourceType.Basic);
				mLastIdlePower = idlePower;
			} else if (!IsInjured ()) {
				mLastIdlePower = 1;
			}
		}
	}
		
	/// <summary>
	/// Ignored once HitPoint is 0. Each pop zeroes both counters, which makes the mole injured.
	/// With MoleHitPoint 2, a second pop before the recovery call drops HitPoint to 0 and pops the
	/// node; otherwise recovery sets it back to 2.
	/// </summary>
	public override void		 DoPop() {
		if (NodeInstance.HitPoint <= 0) {
			return;
		}

		NodeInstance.DoDamage (1);

		MoleHittedCounter = 0;
		MoleActCounter = 0;


		if (NodeInstance.HitPoint <= 0) {
			NodeInstance.HitPoint = 0;
			base.DoPop ();
		} else {
			FSM.DoIdle ();
		}
	}

	protected override void ResetSize() {
		base.ResetSize ();
		(transform as RectTransform).sizeDelta = new Vector2 (16, 36);
	}

	/// <summary>
	/// The node flies toward a point 100 units above the mole, converted to world space through the
	/// parent. When it arrives it is unlocked and killed, which releases the lock Act took.
	/// </summary>
	void StealFromBlock(PuzzleBlockInstance block) {
		Singleton<GameSoundManager>.Instance.Play (SFXSuck, 0.1f, 
			true, GameSoundManager.SFXPriority.Kickable, GameSoundManager.SFXSourceType.Basic);

		GamePuzzleNode node = block.StayingNode.SceneNode;

		node.SuckedTo (transform.parent.TransformPoint (transform.localPosition + new Vector3 (0, 100f, 0)), 2, 1, 0.6f,
			delegate {
				block.StayingNode.UnLock ();
				block.StayingNode.Die ();
			});
	}

	public virtual void MoleActEnd () {
	}

	public virtual void MoleOut() {
		(NodeInstance.StayingBlock.SceneBlock as GamePuzzleBlockMoleHole).MoleDie();
	}

	public virtual void MoleEnd() {
		NodeInstance.UnLock ();
		NodeInstance.Die ();
	}

	public virtual int GetStealCount() {
		return 1;
	}

	/// <summary>
	/// Locks the mole, then picks up to GetStealCount targets, items before normal nodes, and locks
	/// each one as it is picked.
	/// </summary>
	public override void Act () {
		NodeInstance.Lock ();

		mAnimator.SetInteger("IdlePower", MoleRecover);

		int haveStealCount = 0;
		int toStealCount = GetStealCount ();

		var toSteal = new List<PuzzleBlockInstance> ();

		{
			var nodesToSteal = new List<PuzzleNodeInstance.NodeType> {PuzzleNodeInstance.NodeType.Item, 
				PuzzleNodeInstance.NodeType.Normal};

			var neighbourNodes = NodeInstance.StayingBlock.SceneInstance.GetNodeSets (nodesToSteal, true);

			var items = neighbourNodes.ContainsKey (PuzzleNodeInstance.NodeType.Item) ? 
				neighbourNodes [PuzzleNodeInstance.NodeType.Item] : null;

			if (items != null) {
				// Puts All items first, and Area3 before V1/H1 lines.
				items.Sort (delegate(PuzzleBlockInstance i1, PuzzleBlockInstance i2) {
					if (i1.StayingNode.Item == i2.StayingNode.Item) {
						return 0;
					}
					if (i1.StayingNode.Item == PuzzleNodeInstance.ItemType.All) {
						return -1;
					}
					if (i2.StayingNode.Item == PuzzleNodeInstance.ItemType.All) {
						return 1;
					}

					if (i1.StayingNode.Item == PuzzleNodeInstance.ItemType.Area3) {
						if (i2.StayingNode.Item == PuzzleNodeInstance.ItemType.V1 || i2.StayingNode.Item == PuzzleNodeInstance.ItemType.H1) {
							return -1;
						}
					}
					if (i2.StayingNode.Item == PuzzleNodeInstance.ItemType.Area3) {
						if (i1.StayingNode.Item == PuzzleNodeInstance.ItemType.V1 || i1.StayingNode.Item == PuzzleNodeInstance.ItemType.H1) {
							return 1;
						}
					}
					return 0;
				});

				// i and haveStealCount advance together, so this takes min(items.Count,
				// toStealCount) items; normal nodes fill only what is left.
				for (int i = 0; i < items.Count && haveStealCount < toStealCount; i++, haveStealCount++) {
					items [i].StayingNode.Lock ();
					toSteal.Add (items [i]);
				}
			}

			if (haveStealCount < toStealCount) {

				var normals = neighbourNodes.ContainsKey (PuzzleNodeInstance.NodeType.Normal) ? 
					neighbourNodes [PuzzleNodeInstance.NodeType.Normal] : null;

				if (normals != null) {

					// Combo nodes come before plain ones; List.Sort is unstable, so the order
					// among equal nodes isn't kept.
					normals.Sort(delegate (PuzzleBlockInstance i1, PuzzleBlockInstance i2) {
						if (i1.StayingNode.IsComboNode () && !i2.StayingNode.IsComboNode ()) {
							return -1;
						}

						if (!i1.StayingNode.IsComboNode () && i2.StayingNode.IsComboNode ()) {
							return 1;
						}

						return 0;
					});

					for (int i = 0; i < normals.Count && haveStealCount < toStealCount; i++,haveStealCount++) {
						normals[i].StayingNode.Lock();
						toSteal.Add (normals[i]);
					}
				}
			}
		}

		// After 0.6 s the targets are stolen 0.1 s apart: with three targets, StealFromBlock runs
		// at about 0.6, 0.7 and 0.8 s. Copying toSteal[i] into b gives each timer its own block,
		// since a for loop's i is shared by all its closures.
		UnityTimer.Start (GameMain.Instance, 0.6f, delegate() {
			// steal things !
			for (int i = 0; i < toSteal.Count; i++) {
				var b = toSteal[i];
				float delay = i * 0.1f;
				UnityTimer.Start (GameMain.Instance, delay, delegate {
					StealFromBlock(b);
				});
			}
		});
	}
}
