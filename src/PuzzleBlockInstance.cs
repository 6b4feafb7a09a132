using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A board cell of a scene: its view (SceneBlock), dirt hit points, drop-set state, and the
/// creation of nodes from keys.
/// </summary>
public class PuzzleBlockInstance : PuzzleBlock
{
	public GamePuzzleBlock SceneBlock;

	public PuzzleSceneInstance SceneInstance;

	/// <summary>
	/// Dirt layers on the cell; each pop of a dirt-popping node here takes one.
	/// </summary>
	public int HitPoint;

	/// <summary>
	/// Negative until the drop set's total weight is computed.
	/// </summary>
	public int nTotalDropSetProb = -1;

	public int mNodeGenerationPointer;
	public int mNodeGenerationCycleStartPointer;
	/// <summary>
	/// Plays of the current preset run; the first play is 1, so a run of weight -n plays n times.
	/// </summary>
	public int mNodeGenerationCircleCount = 1;

	protected bool mLocked;

	public PuzzleBlockInstance(PuzzleSceneInstance scene, GamePuzzleBlock sceneBlock, int x, int y)
	{
		SceneInstance = scene;
		SceneBlock = sceneBlock;
		Coord = new BlockCoord(x, y);
		if (sceneBlock != null)
		{
			sceneBlock.BlockInstance = this;
			HitPoint = sceneBlock.HP;
		}
	}

	public PuzzleSceneInstance PuzzleCoreScene
	{
		get { return SceneInstance; }
	}

	public override bool ValidBlock()
	{
		return SceneBlock != null && !SceneBlock.InvalidBlock;
	}

	public override bool IsSceneBlock()
	{
		return ValidBlock();
	}

	public override PuzzleBlock GetCoordNeighbour(PuzzleScene.PuzzleDir dir)
	{
		int dx, dy;
		PuzzleScene.DirOffset(dir, out dx, out dy);
		if (dx == 0 && dy == 0)
			return null;
		return SceneInstance.GetBlock(Coord.x + dx, Coord.y + dy);
	}

	public void Lock(bool b)
	{
		mLocked = b;
	}

	public bool IsLocked()
	{
		return mLocked;
	}

	/// <summary>
	/// Moves the node's view to this cell.
	/// </summary>
	public override void BindNode(PuzzleNodeInstance node)
	{
		base.BindNode(node);
		if (node != null && node.SceneNode != null && node.SceneNode.FSM != null)
			node.SceneNode.FSM.DoMove();
	}

	/// <summary>
	/// World position a node view rests at on this cell.
	/// </summary>
	public Vector3 GetNodePosition()
	{
		return SceneBlock != null ? SceneBlock.transform.position : Vector3.zero;
	}

	/// <summary>
	/// Creates the key's node on this block, with its view. A forced key replaces the node already
	/// here; otherwise an occupied block refuses and returns null.
	/// </summary>
	public PuzzleNodeInstance ExecuteKey(PuzzleNodeInstance.NodeKey key)
	{
		return ExecuteKey(key, false);
	}

	public PuzzleNodeInstance ExecuteKey(PuzzleNodeInstance.NodeKey key, bool fromAbove)
	{
		if (key == null || !ValidBlock())
			return null;

		var old = StayingNode;
		if (old != null)
		{
			if (!key.Force)
				return null;
			old.QuitBlock();
			// A node on its way out finishes that way; any other is replaced at once.
			if (!old.IsInState(GamePuzzleNodeFSM.StateUniqueId.DroppingOut))
				old.Die();
		}

		var node = PuzzleNodeInstance.CreateNode(key, this);
		Stay(node);
		SceneInstance.MarkBusy();
		CreateView(node, fromAbove);

		if (key.Prop.Type == PuzzleNodeInstance.NodeType.DropCollect && GameMain.Instance != null)
			GameMain.Instance.TryAddTargetCounter(node, 1);

		return node;
	}

	protected void CreateView(PuzzleNodeInstance node, bool fromAbove)
	{
		var gm = GameMain.Instance;
		if (gm == null)
			return;
		GameObject go = gm.LoadNode(node.GeneratedKey.Prop);
		if (go == null)
			return;
		var view = go.GetComponent<GamePuzzleNode>();
		if (view == null)
			return;

		view.NodeInstance = node;
		node.SceneNode = view;

		Transform parent = gm.NodeMask != null && gm.NodeMask.transform.childCount > Coord.y ? gm.NodeMask.transform.GetChild(Coord.y) : gm.PanLayer;
		go.transform.SetParent(parent, false);
		go.SetActive(true);
		view.Reset();

		Vector3 pos = GetNodePosition();
		if (fromAbove)
			pos.y += gm.GetBlockSize().y;
		go.transform.position = pos + view.GetStayingOffset();

		node.AttachStateViews();
	}

	/// <summary>
	/// Told of a pop while the node still stays here; a dirt-popping node clears one dirt layer.
	/// </summary>
	public void PostPopNode(PuzzleNodeInstance node)
	{
		if (node != null && node.CanPopDirty() && HitPoint > 0)
			HitPoint--;
		SceneInstance.OnNodePopped(node);
	}
}
