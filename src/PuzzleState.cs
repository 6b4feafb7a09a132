/*
 * Base for effects attached to a node. It holds the owner, a Life value and a turn counter that
 * OnNewTurn increases by one. Pop forwards to SceneState, which the constructor does not set, so
 * it must be assigned before any pop. The pop checks defer to the owner and return false when
 * there is no owner.
 */
using UnityEngine;

public abstract class PuzzleState
{
	public GamePuzzleState SceneState;

	/// <summary>
	/// Number of OnNewTurn calls so far; subclasses compare it with Life or skill turns, and
	/// Counter exposes it.
	/// </summary>
	protected int mCounter;

	public int Life;

	public PuzzleNodeInstance.NodeState State;

	public PuzzleNodeInstance Owner;

	public PuzzleState(PuzzleNodeInstance node, PuzzleNodeInstance.NodeState state, int life)
	{
		State = state;
		Life = life;
		Owner = node;
	}

	public virtual void OnNodePopped()
	{
	}

	public virtual void Pop(PuzzlePoppingMethod popMethod)
	{
		SceneState.Pop();
	}

	public virtual bool CanPopNode()
	{
		return true;
	}

	public virtual bool CanPopByNeighbour(PuzzlePoppingMethod popMethod)
	{
		return Owner != null && Owner.PoppableByNeighbour(popMethod);
	}

	public virtual bool CanPop(PuzzlePoppingMethod popMethod)
	{
		return Owner != null && Owner.Popable(popMethod);
	}

	public virtual bool CanDrop()
	{
		return true;
	}

	public virtual bool CanLockBelt()
	{
		return false;
	}

	public virtual bool OverrideNormalFlag()
	{
		return true;
	}

	public virtual bool IsComboNode()
	{
		return false;
	}

	public virtual void OnNewTurn()
	{
		mCounter++;
	}

	public virtual PuzzleNodeInstance.StateKey GenerateKey()
	{
		// The key pairs the State field with the current Life; subclasses can override the State
		// part.
		return new PuzzleNodeInstance.StateKey
		{
			State = State,
			Life = Life
		};
	}

	public virtual void PlayState()
	{
	}

	public virtual bool IsDead()
	{
		return false;
	}

	public int Counter
	{
		get
		{
			return mCounter;
		}
	}
}
