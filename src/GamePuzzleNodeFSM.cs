using UnityEngine;

/// <summary>
/// State machine of a node view: Init (creation effect), Idle (resting on its block), Dropping
/// (moving to its block), Popping (the pop is playing), DroppingOut (leaving the board), Dead.
/// It runs on the view's Update.
/// </summary>
public class GamePuzzleNodeFSM
{
	public enum StateUniqueId
	{
		None,
		Init,
		Idle,
		Dropping,
		Popping,
		DroppingOut,
		Dead,
	}

	protected GamePuzzleNode mNode;
	protected StateUniqueId mState = StateUniqueId.Init;
	protected bool mInitStarted;
	protected float mVelocity;

	public GamePuzzleNodeFSM(GamePuzzleNode node)
	{
		mNode = node;
	}

	public StateUniqueId State
	{
		get { return mState; }
	}

	public bool IsInState(StateUniqueId id)
	{
		return mState == id;
	}

	/// <summary>
	/// A pop is taken while the node is being created, resting or moving.
	/// </summary>
	public bool CanPop()
	{
		return mState == StateUniqueId.Init || mState == StateUniqueId.Idle || mState == StateUniqueId.Dropping;
	}

	protected void ChangeState(StateUniqueId next)
	{
		if (mState == next)
			return;
		if (mState == StateUniqueId.Idle)
			mNode.OnLeavingIdle();
		mState = next;
	}

	public void Update()
	{
		switch (mState)
		{
			case StateUniqueId.Init:
				if (!mInitStarted)
				{
					mInitStarted = true;
					mNode.DoInit(() =>
					{
						if (mState == StateUniqueId.Init)
							MoveOrIdle();
					});
				}
				break;
			case StateUniqueId.Dropping:
				UpdateDropping();
				break;
		}
	}

	public void Kill()
	{
		mState = StateUniqueId.Dead;
	}

	/// <summary>
	/// Back to rest; a node away from its block moves there first.
	/// </summary>
	public void DoIdle()
	{
		if (mState == StateUniqueId.DroppingOut || mState == StateUniqueId.Dead || mState == StateUniqueId.Init)
			return;
		MoveOrIdle();
	}

	public void DoPop()
	{
		if (!CanPop())
			return;
		ChangeState(StateUniqueId.Popping);
		mNode.Pop();
	}

	/// <summary>
	/// The node leaves the board: it flies to its target counter if the level still needs it,
	/// then is done.
	/// </summary>
	public void DoDropOut()
	{
		if (mState == StateUniqueId.DroppingOut || mState == StateUniqueId.Dead)
			return;
		ChangeState(StateUniqueId.DroppingOut);
		var instance = mNode.NodeInstance;
		mNode.OnDropOutStart();

		Vector3 target;
		if (instance != null && GameMain.Instance.GetTargetPosition(instance, out target))
		{
			GameMain.Instance.FlyToTarget(target, mNode.transform, FinishDropOut);
		}
		else
		{
			FinishDropOut();
		}
	}

	protected void FinishDropOut()
	{
		if (mState == StateUniqueId.DroppingOut && mNode != null && mNode.NodeInstance != null)
			mNode.OnDropOutDone();
	}

	/// <summary>
	/// The node's block changed: move to it.
	/// </summary>
	public void DoMove()
	{
		if (mState == StateUniqueId.Idle || mState == StateUniqueId.Dropping)
			MoveOrIdle();
	}

	protected Vector3 GetTarget()
	{
		var block = mNode.NodeInstance != null ? mNode.NodeInstance.StayingBlock : null;
		if (block == null)
			return mNode.transform.position;
		return block.GetNodePosition() + mNode.GetStayingOffset();
	}

	protected void MoveOrIdle()
	{
		if ((GetTarget() - mNode.transform.position).sqrMagnitude > 0.01f)
		{
			if (mState != StateUniqueId.Dropping)
			{
				ChangeState(StateUniqueId.Dropping);
				mVelocity = GameMain.Instance.NodeStartVel;
				mNode.OnMoveStart();
			}
		}
		else
		{
			ChangeState(StateUniqueId.Idle);
			mNode.SetRow();
		}
	}

	protected void UpdateDropping()
	{
		if (mNode.NodeInstance == null)
			return;
		var gm = GameMain.Instance;
		float dt = Time.deltaTime;
		mVelocity = Mathf.Min(mVelocity + gm.NodeDropAcc * dt, gm.NodeDropMaxVel);
		mNode.DroppingVelocity = mVelocity;

		Vector3 target = GetTarget();
		Vector3 pos = mNode.transform.position;
		Vector3 delta = target - pos;
		float dist = delta.magnitude;
		float step = mVelocity * dt;
		if (dist <= step)
		{
			mNode.transform.position = target;
			mNode.DroppingVelocity = 0f;
			ChangeState(StateUniqueId.Idle);
			mNode.SetRow();
			mNode.OnMoveDone();
			gm.PlayLandSFX();
			mNode.DoDither();
		}
		else
		{
			mNode.transform.position = pos + delta * (step / dist);
		}
	}
}
