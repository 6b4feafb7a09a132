using System.Collections.Generic;
using UnityEngine;
using CitrusFramework;

/// <summary>
/// The board model of a GamePuzzleScene: blocks, belts, drop and refill, idle detection, the end
/// of each turn and the win/lose check.
/// </summary>
public class PuzzleSceneInstance : PuzzleScene
{
	public enum PlayerClickType
	{
		None,
		Puzzle,
		Item,
	}

	public enum PanNodeState
	{
		Alive,
		Dead,
	}

	/// <summary>
	/// Per-frame info; any node leaving idle clears AllBlocksIdle.
	/// </summary>
	public class FrameInfo
	{
		public bool AllBlocksIdle = true;
	}

	/// <summary>
	/// Per-turn info.
	/// </summary>
	public class TurnInfo
	{
		public bool CollectionGenerated;
	}

	/// <summary>
	/// Per-game info.
	/// </summary>
	public class PuzzleInfo
	{
		public int ComboCount;
	}

	/// <summary>
	/// A conveyor: blocks in belt order; at the end of a turn every node moves one block along.
	/// </summary>
	public class Belt
	{
		public List<PuzzleBlockInstance> BeltBlocks = new List<PuzzleBlockInstance>();
		public float BeltUpdateCounter;
		public int HiliteBelt = -1;

		public bool CanBelt()
		{
			return BeltBlocks.Count > 1;
		}
	}

	public static readonly PuzzleDir[] Dirs = { PuzzleDir.Up, PuzzleDir.Down, PuzzleDir.Left, PuzzleDir.Right };

	public int Width;
	public int Height;
	public GamePuzzleScene GameScene;
	public List<PuzzleBlock> PuzzleBlocks = new List<PuzzleBlock>();
	public List<Belt> Belts = new List<Belt>();
	public List<GamePuzzlePanBlock> EdgePans = new List<GamePuzzlePanBlock>();
	public PuzzleSceneFSM FSM = new PuzzleSceneFSM();
	public FrameInfo GameFrameInfo = new FrameInfo();
	public TurnInfo GameTurnInfo = new TurnInfo();
	public PuzzleInfo GamePuzzleInfo = new PuzzleInfo();
	public PlayerClickType PlayerClicked = PlayerClickType.None;

	protected bool mLockAll;
	protected int mIdleFrames;
	protected int mPendingPops;
	protected bool mExpanderHit;
	protected List<PuzzleNodeInstance.NodeKey> mStartBoosts = new List<PuzzleNodeInstance.NodeKey>();
	protected PuzzleMonster mAlly;

	public PuzzleSceneInstance(int width, int height, GamePuzzleScene scene)
	{
		Width = width;
		Height = height;
		GameScene = scene;
	}

	public PuzzleBlockInstance GetBlock(int x, int y)
	{
		if (x < 0 || y < 0 || x >= Width || y >= Height)
			return null;
		int i = y * Width + x;
		return i < PuzzleBlocks.Count ? PuzzleBlocks[i] as PuzzleBlockInstance : null;
	}

	/// <summary>
	/// Builds the blocks from the scene's cells, then the initial nodes and belts.
	/// </summary>
	public void InitScene()
	{
		PuzzleBlocks.Clear();
		for (int y = 0; y < Height; ++y)
		{
			for (int x = 0; x < Width; ++x)
			{
				PuzzleBlocks.Add(new PuzzleBlockInstance(this, GameScene.GetGameBlock(x, y), x, y));
			}
		}

		InitTelepots();
		InitBelts();

		var main = GameMain.Instance;
		foreach (PuzzleBlockInstance b in PuzzleBlocks)
		{
			if (!b.ValidBlock())
				continue;
			PuzzleNodeInstance.NodeKey key = null;
			var prop = b.SceneBlock.InitProp;
			if (!prop.IsEmpty())
			{
				key = new PuzzleNodeInstance.NodeKey();
				key.Prop.Copy(prop);
			}
			else if (main != null && main.Level != null && b.SceneBlock.DropSetId >= 0)
			{
				key = main.Level.GenerateNode(b);
			}
			if (key == null)
				continue;
			if (b.SceneBlock.Fence > 0)
				key.States.Add(new PuzzleNodeInstance.StateKey(PuzzleNodeInstance.NodeState.Fence, b.SceneBlock.Fence, 0));
			b.ExecuteKey(key);
		}

		if (main != null && main.PetInstance != null)
			mAlly = new PuzzleMonster(main.PetInstance.AllyId, main.Level != null ? main.Level.LData.MLevelData.mpGain : 1f);
	}

	/// <summary>
	/// A block with TelepotTo set sends nodes out to that cell, which takes them in.
	/// </summary>
	void InitTelepots()
	{
		foreach (PuzzleBlockInstance b in PuzzleBlocks)
		{
			if (!b.ValidBlock() || b.SceneBlock.TelepotTo == Vector2.zero)
				continue;
			var to = GetBlock((int)b.SceneBlock.TelepotTo.x, (int)b.SceneBlock.TelepotTo.y);
			if (to == null || !to.ValidBlock())
				continue;
			b.SceneBlock.SetTelepotState(GamePuzzleBlock.Telepot.Out);
			to.SceneBlock.SetTelepotState(GamePuzzleBlock.Telepot.In);
		}
	}

	/// <summary>
	/// Follows each block's TransTarget from a block no other belt block points at.
	/// </summary>
	void InitBelts()
	{
		Belts.Clear();
		var targets = new HashSet<PuzzleBlockInstance>();
		foreach (PuzzleBlockInstance b in PuzzleBlocks)
		{
			var t = GetBeltNext(b);
			if (t != null)
				targets.Add(t);
		}
		var used = new HashSet<PuzzleBlockInstance>();
		// Open belts first, then closed loops.
		for (int pass = 0; pass < 2; ++pass)
		{
			foreach (PuzzleBlockInstance b in PuzzleBlocks)
			{
				if (used.Contains(b) || GetBeltNext(b) == null || (pass == 0 && targets.Contains(b)))
					continue;
				var belt = new Belt();
				var cur = b;
				while (cur != null && !used.Contains(cur))
				{
					used.Add(cur);
					belt.BeltBlocks.Add(cur);
					cur = GetBeltNext(cur);
				}
				if (cur != null && !belt.BeltBlocks.Contains(cur))
					belt.BeltBlocks.Add(cur);
				Belts.Add(belt);
			}
		}
	}

	PuzzleBlockInstance GetBeltNext(PuzzleBlockInstance b)
	{
		if (b == null || !b.ValidBlock() || b.SceneBlock.TransDir == PuzzleDir.None)
			return null;
		// A zero TransTarget names no target: the belt goes on in TransDir.
		var t = b.SceneBlock.TransTarget == Vector2.zero ? null : GetBlock((int)b.SceneBlock.TransTarget.x, (int)b.SceneBlock.TransTarget.y);
		if (t == null || t == b)
			t = b.GetCoordNeighbour(b.SceneBlock.TransDir) as PuzzleBlockInstance;
		return t != null && t.ValidBlock() ? t : null;
	}

	public void AddStartBoost(PuzzleNodeInstance.NodeKey key)
	{
		mStartBoosts.Add(key);
	}

	/// <summary>
	/// Start boosts replace random normal nodes.
	/// </summary>
	public void OnStartGame()
	{
		foreach (var key in mStartBoosts)
		{
			var blocks = GetNormalBlocks();
			if (blocks.Count == 0)
				break;
			key.Force = true;
			blocks[Random.Range(0, blocks.Count)].ExecuteKey(key);
		}
		mStartBoosts.Clear();
		PlayerClicked = PlayerClickType.None;
	}

	public bool IsInIdle()
	{
		return FSM.IsInState(PuzzleSceneFSM.StateUniqueId.Idle);
	}

	/// <summary>
	/// Something changed outside the frame pass (a node was made): the board is not idle.
	/// </summary>
	public void MarkBusy()
	{
		mIdleFrames = 0;
		if (FSM.IsInState(PuzzleSceneFSM.StateUniqueId.Idle))
			FSM.ChangeState(PuzzleSceneFSM.StateUniqueId.Running);
	}

	public void SetLockAll(bool b)
	{
		mLockAll = b;
	}

	// ---- frame ----

	public void Update(float dt)
	{
		var main = GameMain.Instance;
		bool changed = false;
		if (!mLockAll)
		{
			changed |= DropOutCollections();
			changed |= DropAndRefill();
		}
		if (main != null)
			main.OnSceneUpdate(PuzzleSceneUpdatePass.Drop);

		// Pieces still flying to their counters keep the turn open, so the win check sees them.
		bool busy = changed || mLockAll || mPendingPops > 0 || !GameFrameInfo.AllBlocksIdle || !AllNodesIdle()
			|| (main != null && main.HasFlyingNode());
		GameFrameInfo.AllBlocksIdle = true;

		if (busy)
		{
			mIdleFrames = 0;
			if (!FSM.IsInState(PuzzleSceneFSM.StateUniqueId.Running))
				FSM.ChangeState(PuzzleSceneFSM.StateUniqueId.Running);
			return;
		}

		// Idle only once a full frame has passed at rest.
		if (++mIdleFrames < 2 || FSM.IsInState(PuzzleSceneFSM.StateUniqueId.Idle))
			return;

		FSM.ChangeState(PuzzleSceneFSM.StateUniqueId.Idle);
		if (main != null)
			main.OnSceneUpdate(PuzzleSceneUpdatePass.Idle);
		if (PlayerClicked != PlayerClickType.None)
			OnTurnEnd();
	}

	bool AllNodesIdle()
	{
		foreach (PuzzleBlockInstance b in PuzzleBlocks)
		{
			if (b.IsLocked())
				return false;
			var node = b.StayingNode;
			if (node == null)
				continue;
			if (node.IsLocked() || node.AutoPopDelay > 0f)
				return false;
			if (node.SceneNode != null && node.SceneNode.NodeInstance == node && !node.SceneNode.IsIdle())
				return false;
		}
		return true;
	}

	/// <summary>
	/// Collectibles resting on a drop-out cell leave the board.
	/// </summary>
	bool DropOutCollections()
	{
		bool changed = false;
		foreach (PuzzleBlockInstance b in PuzzleBlocks)
		{
			var node = b.StayingNode;
			if (node == null || !b.ValidBlock() || !b.SceneBlock.CanDropOutFrom || node.Type != PuzzleNodeInstance.NodeType.DropCollect)
				continue;
			if (!node.CanBePopped())
				continue;
			node.Pop(node.CreatePoppingMethod(PuzzlePoppingMethod.ElimitateType.Bottom));
			changed = true;
		}
		return changed;
	}

	/// <summary>
	/// Bottom row first: an empty cell takes the node above it (past passable empty cells and
	/// pass-by nodes), or a generator makes one; so a column falls in one pass.
	/// </summary>
	bool DropAndRefill()
	{
		bool changed = false;
		for (int y = Height - 1; y >= 0; --y)
		{
			for (int x = 0; x < Width; ++x)
			{
				var b = GetBlock(x, y);
				if (b == null || !b.ValidBlock() || b.IsLocked() || b.StayingNode != null)
					continue;

				var src = FindDropSource(b);
				if (src != null)
				{
					var node = src.StayingNode;
					node.QuitBlock();
					b.Stay(node);
					b.BindNode(node);
					changed = true;
				}
				else if (b.SceneBlock.Generating && CanGenerateInto(b))
				{
					var key = GameMain.Instance.Level.GenerateNode(b);
					if (key != null && b.ExecuteKey(key, true) != null)
						changed = true;
				}
				else if ((src = FindSlideSource(b)) != null)
				{
					var node = src.StayingNode;
					node.QuitBlock();
					b.Stay(node);
					b.BindNode(node);
					changed = true;
				}
			}
		}
		if (changed && GameMain.Instance != null)
			GameMain.Instance.OnSceneUpdate(PuzzleSceneUpdatePass.Generate);
		return changed;
	}

	/// <summary>
	/// A generator refills only when nothing could still fall into it.
	/// </summary>
	bool CanGenerateInto(PuzzleBlockInstance b)
	{
		foreach (var dir in b.SceneBlock.DroppingPriority)
		{
			var n = b.GetCoordNeighbour(dir) as PuzzleBlockInstance;
			while (n != null && n.ValidBlock() == false && n.SceneBlock != null && n.SceneBlock.CanPass)
				n = n.GetCoordNeighbour(dir) as PuzzleBlockInstance;
			if (n != null && n.ValidBlock() && n.StayingNode != null && n.StayingNode.CanDrop() && !n.StayingNode.IsLocked())
				return false;
		}
		return true;
	}

	PuzzleBlockInstance FindDropSource(PuzzleBlockInstance b)
	{
		var dirs = b.SceneBlock.DroppingPriority;
		if (dirs == null || dirs.Length == 0)
			dirs = new[] { PuzzleDir.Up };
		foreach (var dir in dirs)
		{
			var n = b.GetCoordNeighbour(dir) as PuzzleBlockInstance;
			while (n != null)
			{
				if (!n.ValidBlock())
				{
					if (n.SceneBlock == null || !n.SceneBlock.CanPass)
						break;
				}
				else if (n.StayingNode == null)
				{
					break;
				}
				else if (n.StayingNode.CanPassBy(null))
				{
				}
				else
				{
					if (CanDropFrom(n))
						return n;
					break;
				}
				n = n.GetCoordNeighbour(dir) as PuzzleBlockInstance;
			}
		}
		// A telepot exit is fed from its entrance.
		if (b.SceneBlock.TelepotState == GamePuzzleBlock.Telepot.In)
		{
			var s = TelepotEntrance(b);
			if (s != null && CanDropFrom(s))
				return s;
		}
		return null;
	}

	/// <summary>
	/// A cell nothing can reach from above (a fixed node or a dead end over it) takes a node
	/// sliding down from the upper left or right, when that node has nowhere to fall straight.
	/// </summary>
	PuzzleBlockInstance FindSlideSource(PuzzleBlockInstance b)
	{
		if (IsFedFromAbove(b))
			return null;
		foreach (int dx in new[] { -1, 1 })
		{
			var n = GetBlock(b.Coord.x + dx, b.Coord.y - 1);
			if (n == null || !n.ValidBlock() || !CanDropFrom(n))
				continue;
			var under = GetBlock(n.Coord.x, n.Coord.y + 1);
			if (under == null || !under.ValidBlock() || under.StayingNode != null)
				return n;
		}
		return null;
	}

	bool IsFedFromAbove(PuzzleBlockInstance b)
	{
		var n = b;
		while (n != null)
		{
			if (n.ValidBlock())
			{
				if (n != b && n.StayingNode != null && !n.StayingNode.CanPassBy(null))
					return n.StayingNode.CanDrop() && !n.IsLocked();
				if (n.SceneBlock.Generating)
					return true;
				// A telepot exit is fed through its entrance: the walk goes on from there.
				if (n.SceneBlock.TelepotState == GamePuzzleBlock.Telepot.In)
				{
					n = TelepotEntrance(n);
					continue;
				}
			}
			else if (n.SceneBlock == null || !n.SceneBlock.CanPass)
			{
				return false;
			}
			n = n.GetCoordNeighbour(PuzzleDir.Up) as PuzzleBlockInstance;
		}
		return false;
	}

	/// <summary>
	/// The telepot block that sends its nodes out to this exit.
	/// </summary>
	PuzzleBlockInstance TelepotEntrance(PuzzleBlockInstance exit)
	{
		foreach (PuzzleBlockInstance s in PuzzleBlocks)
		{
			if (s.ValidBlock() && s.SceneBlock.TelepotState == GamePuzzleBlock.Telepot.Out
				&& GetBlock((int)s.SceneBlock.TelepotTo.x, (int)s.SceneBlock.TelepotTo.y) == exit)
				return s;
		}
		return null;
	}

	bool CanDropFrom(PuzzleBlockInstance n)
	{
		var node = n.StayingNode;
		if (node == null || n.IsLocked() || node.IsLocked() || !node.CanDrop())
			return false;
		return node.IsInState(GamePuzzleNodeFSM.StateUniqueId.Idle) || node.IsInState(GamePuzzleNodeFSM.StateUniqueId.Dropping);
	}

	// ---- pops ----

	/// <summary>
	/// Flood fill from the block over nodes that link both ways; fills the group's list.
	/// </summary>
	public void GetContinuousBlocks(PuzzleBlockInstance block, PuzzlePopGroup group, bool[,] isBlocked)
	{
		if (block == null || block.StayingNode == null)
			return;
		var open = new Queue<PuzzleBlockInstance>();
		isBlocked[block.Coord.x, block.Coord.y] = true;
		open.Enqueue(block);
		if (!group.PopList.Contains(block.StayingNode))
			group.PopList.Add(block.StayingNode);
		while (open.Count > 0)
		{
			var cur = open.Dequeue();
			foreach (var dir in Dirs)
			{
				var nb = cur.GetCoordNeighbour(dir) as PuzzleBlockInstance;
				if (nb == null || isBlocked[nb.Coord.x, nb.Coord.y] || nb.StayingNode == null)
					continue;
				// The neighbour is asked first: a universal node takes the colour of the group reaching it.
				if (nb.StayingNode.ContinuousTo(cur.StayingNode) && cur.StayingNode.ContinuousTo(nb.StayingNode))
				{
					isBlocked[nb.Coord.x, nb.Coord.y] = true;
					if (!group.PopList.Contains(nb.StayingNode))
						group.PopList.Add(nb.StayingNode);
					open.Enqueue(nb);
				}
			}
		}
	}

	/// <summary>
	/// A group was popped: the pet charges.
	/// </summary>
	public void OnNodeListPoped(PuzzlePopGroup group)
	{
		if (mAlly != null && group != null && !(group is PuzzlePopGroupItem))
			mAlly.AddMPByPop(group.PopList.Count);
	}

	/// <summary>
	/// A block was told of a pop.
	/// </summary>
	public void OnNodePopped(PuzzleNodeInstance node)
	{
		if (node is PuzzleNodeExpending)
			mExpanderHit = true;
	}

	/// <summary>
	/// Pops the nodes from the block outward in one direction, one every stepDelay seconds.
	/// </summary>
	public void PopALineFrom(PuzzleBlockInstance block, PuzzleDir dir, float stepDelay)
	{
		int i = 0;
		var cur = block;
		while (cur != null)
		{
			var target = cur;
			mPendingPops++;
			UnityTimer.Start(GameMain.Instance, stepDelay * i, () =>
			{
				mPendingPops--;
				var node = target.StayingNode;
				if (node == null)
					return;
				var m = node.CreatePoppingMethod(PuzzlePoppingMethod.ElimitateType.PuzzleItem);
				if (node.CanPop(m))
					node.Pop(m);
			});
			cur = cur.GetCoordNeighbour(dir) as PuzzleBlockInstance;
			i++;
		}
	}

	// ---- queries ----

	public List<PuzzleBlockInstance> GetItemBlocks()
	{
		var list = new List<PuzzleBlockInstance>();
		foreach (PuzzleBlockInstance b in PuzzleBlocks)
		{
			if (b.ValidBlock() && b.StayingNode != null && b.StayingNode.IsItemNode())
				list.Add(b);
		}
		return list;
	}

	/// <summary>
	/// Blocks with a plain normal node (no combo, no state, at rest).
	/// </summary>
	public List<PuzzleBlockInstance> GetNormalBlocks()
	{
		var list = new List<PuzzleBlockInstance>();
		foreach (PuzzleBlockInstance b in PuzzleBlocks)
		{
			var n = b.StayingNode;
			if (b.ValidBlock() && n != null && n.Type == PuzzleNodeInstance.NodeType.Normal && n.IsNormalNode()
				&& !n.IsComboNode() && n.PuzzleStatus.Count == 0 && !n.IsLocked())
				list.Add(b);
		}
		return list;
	}

	/// <summary>
	/// Blocks by node type, for the given types; poppableOnly keeps nodes that can be popped now.
	/// </summary>
	public Dictionary<PuzzleNodeInstance.NodeType, List<PuzzleBlockInstance>> GetNodeSets(List<PuzzleNodeInstance.NodeType> types, bool poppableOnly)
	{
		var sets = new Dictionary<PuzzleNodeInstance.NodeType, List<PuzzleBlockInstance>>();
		foreach (PuzzleBlockInstance b in PuzzleBlocks)
		{
			var n = b.StayingNode;
			if (!b.ValidBlock() || n == null || !types.Contains(n.Type))
				continue;
			if (poppableOnly && !n.CanBePopped())
				continue;
			if (!sets.ContainsKey(n.Type))
				sets.Add(n.Type, new List<PuzzleBlockInstance>());
			sets[n.Type].Add(b);
		}
		return sets;
	}

	public PuzzleMonster GetAlly(int i = 0)
	{
		return i == 0 ? mAlly : null;
	}

	public PuzzleMonster GetMonster(int i)
	{
		return GetAlly(i);
	}

	/// <summary>
	/// Dead when no tap can pop anything; with shuffle, a dead board is reshuffled.
	/// </summary>
	public PanNodeState CheckPanNodeState(bool shuffle)
	{
		var state = HasMove() ? PanNodeState.Alive : PanNodeState.Dead;
		if (state == PanNodeState.Dead && shuffle && Shuffle())
		{
			GameMain.Instance.ShowShuffle();
			state = PanNodeState.Alive;
		}
		return state;
	}

	bool HasMove()
	{
		var click = new PuzzlePoppingMethod(1, PuzzleNodeInstance.NodeValue.None, PuzzleNodeInstance.NodeType.None, PuzzlePoppingMethod.ElimitateType.PlayerClick);
		foreach (PuzzleBlockInstance b in PuzzleBlocks)
		{
			var n = b.StayingNode;
			if (!b.ValidBlock() || n == null || !n.CanPop(click))
				continue;
			if (n.IsItemNode() || new PuzzlePopGroupClick(n).CanPop())
				return true;
		}
		return false;
	}

	/// <summary>
	/// Deals the colours of the plain normal nodes again until a move exists (a few tries).
	/// </summary>
	public bool Shuffle()
	{
		var blocks = GetNormalBlocks();
		if (blocks.Count < 2)
			return false;
		var values = new List<PuzzleNodeInstance.NodeValue>();
		foreach (var b in blocks)
			values.Add(b.StayingNode.Value);
		for (int tries = 0; tries < 10; ++tries)
		{
			for (int i = values.Count - 1; i > 0; --i)
			{
				int j = Random.Range(0, i + 1);
				var t = values[i];
				values[i] = values[j];
				values[j] = t;
			}
			for (int i = 0; i < blocks.Count; ++i)
			{
				if (blocks[i].StayingNode.Value == values[i])
					continue;
				var key = new PuzzleNodeInstance.NodeKey();
				key.Prop.Copy(blocks[i].StayingNode.GeneratedKey.Prop);
				key.Prop.Value = values[i];
				key.Force = true;
				blocks[i].ExecuteKey(key);
			}
			if (HasMove())
				return true;
		}
		return false;
	}

	// ---- turn ----

	/// <summary>
	/// The cascade of a player's move has settled: clicks open again, every node, state and block
	/// gets its turn hooks, then the level is checked for a win or a loss.
	/// </summary>
	protected void OnTurnEnd()
	{
		var main = GameMain.Instance;
		PlayerClicked = PlayerClickType.None;
		GameTurnInfo.CollectionGenerated = false;
		if (main.Level != null)
			main.Level.PlayerRoundCounter++;

		var nodes = new List<PuzzleNodeInstance>();
		foreach (PuzzleBlockInstance b in PuzzleBlocks)
		{
			if (b.StayingNode != null && !nodes.Contains(b.StayingNode))
				nodes.Add(b.StayingNode);
		}
		foreach (var n in nodes)
			n.OnPuzzleEnd();
		foreach (var n in nodes)
		{
			if (n.SceneNode != null || n is PuzzleSubNode)
				n.OnNewTurn();
		}
		foreach (PuzzleBlockInstance b in PuzzleBlocks)
		{
			if (b.SceneBlock != null)
				b.SceneBlock.OnNewTurn();
		}

		MoveBelts();
		Expand(nodes);
		UpdateMoles(nodes);
		main.OnSceneUpdate(PuzzleSceneUpdatePass.TurnEnd);

		CheckEnd();
		if (main.State == GameMain.GameState.Running)
			CheckPanNodeState(true);
	}

	/// <summary>
	/// One expander spreads when none was hit this turn.
	/// </summary>
	void Expand(List<PuzzleNodeInstance> nodes)
	{
		bool hit = mExpanderHit;
		mExpanderHit = false;
		if (hit)
			return;
		var expanders = nodes.FindAll(n => n is PuzzleNodeExpending && n.SceneNode != null && (n as PuzzleNodeExpending).CanExpand());
		if (expanders.Count == 0)
			return;
		var ex = expanders[Random.Range(0, expanders.Count)] as PuzzleNodeExpending;
		var targets = ex.GetExpandTargets();
		if (targets.Count == 0)
			return;
		var key = ex.GetExpandKey();
		key.Force = true;
		targets[Random.Range(0, targets.Count)].ExecuteKey(key);
	}

	/// <summary>
	/// Every node on a belt moves one block along it; a belt locked by a node stays.
	/// </summary>
	void MoveBelts()
	{
		bool moved = false;
		foreach (var belt in Belts)
		{
			if (!belt.CanBelt())
				continue;
			var blocks = belt.BeltBlocks;
			bool locked = false;
			foreach (var b in blocks)
			{
				if (b.StayingNode != null && (b.StayingNode.CanLockBelt() || b.StayingNode.IsLocked() || !b.StayingNode.CanBePopped()))
					locked = true;
			}
			if (locked)
				continue;
			bool loop = GetBeltNext(blocks[blocks.Count - 1]) == blocks[0];
			var nodes = new PuzzleNodeInstance[blocks.Count];
			for (int i = 0; i < blocks.Count; ++i)
			{
				nodes[i] = blocks[i].StayingNode;
				if (nodes[i] != null)
					nodes[i].QuitBlock();
			}
			// From the belt's end back, so a node stopped at the end holds the ones behind it.
			for (int i = blocks.Count - 1; i >= 0; --i)
			{
				var n = nodes[i];
				if (n == null)
					continue;
				int to = i + 1;
				if (to >= blocks.Count)
				{
					// Off the end of an open belt: with nothing further on (IsBeltEnd) the last node
					// comes back in at the entry; otherwise it stays.
					if (!loop && !blocks[i].SceneBlock.IsBeltEnd())
					{
						blocks[i].Stay(n);
						continue;
					}
					to = 0;
				}
				if (blocks[to].StayingNode != null)
				{
					blocks[i].Stay(n);
					continue;
				}
				blocks[to].Stay(n);
				blocks[to].BindNode(n);
				moved = true;
			}
		}
		if (moved)
			GameMain.Instance.PlayBeltSFX();
	}

	/// <summary>
	/// Per-turn mole tick, and empty holes bring moles up to the level's count.
	/// </summary>
	void UpdateMoles(List<PuzzleNodeInstance> nodes)
	{
		int moles = 0;
		foreach (var n in nodes)
		{
			var mole = n.SceneNode as GamePuzzleNodeMole;
			if (mole != null)
			{
				// Elephants are not out of a hole: only moles count towards MoleNum.
				if (n.Type == PuzzleNodeInstance.NodeType.Mole)
					moles++;
				mole.MoleGoGo();
			}
		}
		var main = GameMain.Instance;
		int want = main.Level != null ? main.Level.LData.MoleNum : 0;
		var holes = new List<GamePuzzleBlockMoleHole>();
		foreach (PuzzleBlockInstance b in PuzzleBlocks)
		{
			var hole = b.SceneBlock as GamePuzzleBlockMoleHole;
			if (hole != null && b.ValidBlock() && hole.IsEmptyHole())
				holes.Add(hole);
		}
		while (moles < want && holes.Count > 0)
		{
			int i = Random.Range(0, holes.Count);
			holes[i].ReadyToGenerate();
			holes.RemoveAt(i);
			moles++;
		}
	}

	public bool IsAllTargetsMet()
	{
		var level = GameMain.Instance.Level;
		for (int i = 0; i < level.Targets.Count; ++i)
		{
			var t = level.Targets[i];
			if (t.Type == GameMain.TargetType.Score)
			{
				if (level.GameScore < t.Count)
					return false;
			}
			else if (level.GetTargetCounter(i) > 0)
			{
				return false;
			}
		}
		return true;
	}

	/// <summary>
	/// Win when every target is met, lose when the moves have run out.
	/// </summary>
	public void CheckEnd()
	{
		var main = GameMain.Instance;
		var level = main.Level;
		if (level == null || main.State != GameMain.GameState.Running)
			return;
		if (IsAllTargetsMet())
		{
			level.CalculateEndGameScore();
			level.EndGame(true);
		}
		else if (level.ReachLimit())
		{
			level.EndGame(false);
		}
	}
}
