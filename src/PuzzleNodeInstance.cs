using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// A piece on the board: its kind, colour and hit points, the block it stays on, its states, and
/// the pop rules. Subclasses narrow the rules; the view (SceneNode) plays what the model decides.
/// </summary>
public class PuzzleNodeInstance : PuzzleNode
{
	/// <summary>
	/// Colours first, in sprite-list order; None lies outside 0..HeartAndBlack7-1.
	/// </summary>
	public enum NodeValue
	{
		None = -1,
		Blue,
		Red,
		Green,
		Yellow,
		Orange,
		Purple,
		HeartAndBlack7,
	}

	public enum NodeType
	{
		None,
		Normal,
		Item,
		DropCollect,
		PopToCombo,
		PopByNeighbour,
		MagicBall,
		PropBlocker,
		LockedNone,
		LockedNormal,
		LockedColored,
		LockedExpanding,
		PoppenByItem,
		PoppenByItemLocked,
		Calabash,
		Mole,
		Elephant,
		Frozen,
		Ash,
		Fire,
		Blocker,
		WaterGun,
		Universal,
		Drag,
		Bucket,
		JamBox,
		IceHole,
		Laser,
		Plant,
		NodeGenerator,
	}

	public enum ItemType
	{
		None,
		Basic,
		H1,
		V1,
		HV1,
		Area3,
		All,
		Combo,
		Merged_HV1,
		Merged_HV3,
		Merged_Area5,
		Merged_All_All,
		Merged_All_Changing,
	}

	public enum NodeState
	{
		None,
		Fence,
		Jam,
		Bomb,
		AutoChain,
		Helmet,
		WaterGun,
		Skill,
	}

	/// <summary>
	/// What a node is made from; serialised in level data, drop sets and items.
	/// </summary>
	[Serializable]
	public class NodeInitProp
	{
		public NodeType Type = NodeType.Normal;
		public NodeValue Value = NodeValue.None;
		public ItemType Item = ItemType.None;
		public bool Combo;
		public int HitPoint;
		public int BombLife;
		/// <summary>
		/// States the level data puts on the node (skill marks: Skill, Helmet, WaterGun).
		/// </summary>
		public List<StateKey> States;

		public void Reset()
		{
			Type = NodeType.Normal;
			Value = NodeValue.None;
			Item = ItemType.None;
			Combo = false;
			HitPoint = 0;
			BombLife = 0;
			States = null;
		}

		public void Copy(NodeInitProp prop)
		{
			if (prop == null)
				return;
			Type = prop.Type;
			Value = prop.Value;
			Item = prop.Item;
			Combo = prop.Combo;
			HitPoint = prop.HitPoint;
			BombLife = prop.BombLife;
			States = prop.States;
		}

		/// <summary>
		/// A block prop that names no piece.
		/// </summary>
		public bool IsEmpty()
		{
			return Type == NodeType.None || (Type == NodeType.Normal && Value == NodeValue.None);
		}
	}

	public class StateKey
	{
		public NodeState State;
		public int Life;
		public int SkillId;

		public StateKey()
		{
		}

		public StateKey(NodeState state, int life, int skillId)
		{
			State = state;
			Life = life;
			SkillId = skillId;
		}
	}

	/// <summary>
	/// Everything needed to create a node on a block.
	/// </summary>
	public class NodeKey
	{
		public NodeInitProp Prop = new NodeInitProp();
		/// <summary>
		/// Replace the node already on the block.
		/// </summary>
		public bool Force;
		/// <summary>
		/// Effect played on creation; "LocalEff" means the prefab's own effect.
		/// </summary>
		public string GeneratingEff;
		public float AutoPopDelay;
		/// <summary>
		/// The nodes this one was made from.
		/// </summary>
		public List<PuzzleNodeInstance> SourceBlocks = new List<PuzzleNodeInstance>();
		public List<StateKey> States = new List<StateKey>();
	}

	public NodeType Type;
	public NodeValue Value;
	public ItemType Item;
	public int HitPoint;
	public float AutoPopDelay;
	public NodeKey GeneratedKey;
	public GamePuzzleNode SceneNode;
	public PuzzleBlockInstance StayingBlock;
	public PuzzlePoppingMethod PopMethod;
	public List<PuzzleState> PuzzleStatus = new List<PuzzleState>();
	public List<PuzzleNodeInstance> SourceBlocks;

	protected List<PuzzleBlock> mSubBlocks;
	protected bool mLocked;

	public PuzzleNodeInstance(NodeKey key, PuzzleBlock block, List<PuzzleBlock> subBlocks)
	{
		if (key == null)
			key = new NodeKey();
		GeneratedKey = key;
		Type = key.Prop.Type;
		Value = key.Prop.Value;
		Item = key.Prop.Item;
		HitPoint = key.Prop.HitPoint;
		AutoPopDelay = key.AutoPopDelay;
		SourceBlocks = key.SourceBlocks;
		StayingBlock = block as PuzzleBlockInstance;
		mSubBlocks = subBlocks;

		var keys = key.Prop.States != null ? key.States.Concat(key.Prop.States) : key.States;
		foreach (var sk in keys)
		{
			var state = CreateState(sk);
			if (state != null)
				PuzzleStatus.Add(state);
		}
		// A jam box's BombLife picks its picture, not a bomb.
		if (key.Prop.BombLife > 0 && key.Prop.Type != NodeType.JamBox && !PuzzleStatus.Exists(s => s.State == NodeState.Bomb))
			PuzzleStatus.Add(new PuzzleStateBomb(this, NodeState.Bomb, key.Prop.BombLife));
	}

	/// <summary>
	/// The model class for a key's node type.
	/// </summary>
	public static PuzzleNodeInstance CreateNode(NodeKey key, PuzzleBlockInstance block)
	{
		switch (key.Prop.Type)
		{
			case NodeType.Normal:
				return new PuzzleNodeNormal(key, block, null);
			case NodeType.Item:
				if (key.Prop.Item == ItemType.H1 || key.Prop.Item == ItemType.V1)
					return new PuzzleItemNodeInstanceLine1(key, block, null);
				return new PuzzleItemNodeInstance(key, block, null);
			case NodeType.PopToCombo:
				return new PuzzleNodePopToCombo(key, block, null);
			case NodeType.PopByNeighbour:
				if (key.Prop.Value == NodeValue.None)
					return new PuzzleNodePopByNeighbour(key, block, null);
				return new PuzzleNodePopColorNeighbour(key, block, null);
			case NodeType.MagicBall:
				return new PuzzleNodeMagicBall(key, block, null);
			case NodeType.PropBlocker:
				return new PuzzleNodePropBlocker(key, block, null);
			case NodeType.LockedNone:
			case NodeType.LockedNormal:
			case NodeType.LockedColored:
			case NodeType.Calabash:
				return new PuzzleLockerNodeNoneColor(key, block, null);
			case NodeType.LockedExpanding:
				return new PuzzleNodeExpending(key, block, null);
			case NodeType.PoppenByItem:
				return new PuzzleNodePopByItem(key, block, null);
			case NodeType.PoppenByItemLocked:
				return new PuzzleNodePopByItemLocked(key, block, null);
			case NodeType.Mole:
			case NodeType.Elephant:
				return new PuzzleCharacterNodeMole(key, block, null);
			case NodeType.Frozen:
				return new PuzzleSkillNodeFreezing(key, block, null);
			case NodeType.Ash:
				return new PuzzleSkillNodeAsh(key, block, null);
			case NodeType.Fire:
				return new PuzzleSkillNodeFiring(key, block, null);
			case NodeType.Blocker:
				return new PuzzleSkillNodeBlocker(key, block, null);
			case NodeType.WaterGun:
				return new PuzzleSkillNodeWaterGun(key, block, null);
			case NodeType.Universal:
				return new PuzzleNodeUniversal(key, block, null);
			case NodeType.Plant:
				return new PuzzleNodePlant(key, block, null);
			case NodeType.Bucket:
				return new PuzzleNodeBucket(key, block, null);
		}
		return new PuzzleNodeInstance(key, block, null);
	}

	protected PuzzleState CreateState(StateKey sk)
	{
		switch (sk.State)
		{
			case NodeState.Fence: return new PuzzleStateFence(this, sk.State, sk.Life);
			case NodeState.Jam: return new PuzzleStateJam(this, sk.State, sk.Life);
			case NodeState.Bomb: return new PuzzleStateBomb(this, sk.State, sk.Life);
			case NodeState.AutoChain: return new PuzzleStateAutoChain(this, sk.State, sk.Life);
			case NodeState.Helmet: return new PuzzleStateHelmet(this, sk.State, sk.Life, new PuzzleSkill(sk.SkillId, sk.Life > 0 ? sk.Life : -1));
			case NodeState.WaterGun: return new PuzzleStateWaterGun(this, sk.State, sk.Life, new PuzzleSkill(sk.SkillId, sk.Life > 0 ? sk.Life : -1));
			case NodeState.Skill: return new PuzzleStateSkill(this, sk.State, sk.Life, new PuzzleSkill(sk.SkillId, sk.Life > 0 ? sk.Life : -1));
		}
		return null;
	}

	// ---- pop rules ----

	public virtual bool CanPop(PuzzlePoppingMethod popMethod)
	{
		if (PuzzleStatus.Count == 0)
			return Popable(popMethod);
		foreach (var state in PuzzleStatus)
		{
			if (!state.CanPop(popMethod))
				return false;
		}
		return true;
	}

	public virtual bool Popable(PuzzlePoppingMethod popMethod)
	{
		return true;
	}

	public virtual bool PoppableByNeighbour(PuzzlePoppingMethod popMethod)
	{
		return false;
	}

	public virtual bool CanPoppedByNeighbour(PuzzlePoppingMethod popMethod)
	{
		if (PuzzleStatus.Count == 0)
			return PoppableByNeighbour(popMethod);
		foreach (var state in PuzzleStatus)
		{
			if (!state.CanPopByNeighbour(popMethod))
				return false;
		}
		return true;
	}

	public virtual bool CanPopNeighbour(PuzzlePoppingMethod popMethod)
	{
		return true;
	}

	/// <summary>
	/// Poppable right now: not locked, and resting in the idle state.
	/// </summary>
	public virtual bool CanBePopped()
	{
		return !mLocked && IsInState(GamePuzzleNodeFSM.StateUniqueId.Idle);
	}

	/// <summary>
	/// What any link needs: two normal nodes of one colour, both poppable now.
	/// </summary>
	public virtual bool ContinuousTo(PuzzleNodeInstance node)
	{
		return IsNormalNode() && node.IsNormalNode() && Value == node.Value && CanBePopped() && node.CanBePopped();
	}

	/// <summary>
	/// True when some neighbour links with this node (both ways).
	/// </summary>
	public virtual bool HasContinuousNode(List<PuzzleNodeInstance> except)
	{
		foreach (var nb in GetNeighbourNodes())
		{
			if (except != null && except.Contains(nb))
				continue;
			if (ContinuousTo(nb) && nb.ContinuousTo(this))
				return true;
		}
		return false;
	}

	public virtual bool CanDrop()
	{
		foreach (var state in PuzzleStatus)
		{
			if (!state.CanDrop())
				return false;
		}
		return true;
	}

	public virtual bool CanGenerateItem()
	{
		return true;
	}

	public virtual bool IsNormalNode()
	{
		return Type == NodeType.Normal;
	}

	public virtual bool IsSkillNode()
	{
		return false;
	}

	public virtual bool IsSpeciallyNode()
	{
		return false;
	}

	public virtual bool IsComboNode()
	{
		if (GeneratedKey.Prop.Combo)
			return true;
		foreach (var state in PuzzleStatus)
		{
			if (state.IsComboNode())
				return true;
		}
		return false;
	}

	public virtual bool IsItemNode()
	{
		return Type == NodeType.Item;
	}

	public virtual bool IsOccupiedNode()
	{
		return true;
	}

	public virtual bool CanPopDirty()
	{
		return false;
	}

	public virtual bool CanLockBelt()
	{
		foreach (var state in PuzzleStatus)
		{
			if (state.CanLockBelt())
				return true;
		}
		return false;
	}

	public virtual bool CanBlockProp()
	{
		return false;
	}

	public virtual bool CanPassBy(PuzzleNode node)
	{
		return false;
	}

	public virtual bool CanChange()
	{
		return !mLocked;
	}

	public bool HaveFence()
	{
		return PuzzleStatus.Exists(s => s.State == NodeState.Fence && s.Life > 0);
	}

	public bool IsLocked()
	{
		return mLocked;
	}

	// ---- actions ----

	/// <summary>
	/// Records the method and pops; a node already popping or gone ignores further pops.
	/// </summary>
	public virtual void Pop(PuzzlePoppingMethod popMethod)
	{
		if (SceneNode != null && SceneNode.FSM != null && !SceneNode.FSM.CanPop())
			return;
		PopMethod = popMethod;
		DoPop(popMethod);
	}

	protected virtual void DoPop(PuzzlePoppingMethod method)
	{
		if (SceneNode != null && SceneNode.FSM != null)
		{
			SceneNode.FSM.DoPop();
		}
		else
		{
			// No view: the node simply leaves.
			if (StayingBlock != null)
				StayingBlock.PostPopNode(this);
			Die();
		}
	}

	/// <summary>
	/// Pops this node alone, as a puzzle item does; eff plays the pop effect.
	/// </summary>
	public virtual void PopSelf(bool eff)
	{
		var m = CreatePoppingMethod(PuzzlePoppingMethod.ElimitateType.PuzzleItem);
		m.DoPoppingEff = eff;
		Pop(m);
	}

	public virtual void DoDamage(int damage)
	{
		HitPoint -= damage;
	}

	public virtual void Die()
	{
		QuitBlock();
		if (SceneNode != null)
		{
			SceneNode.Kill();
		}
		SceneNode = null;
	}

	/// <summary>
	/// Frees the block; StayingBlock itself stays set.
	/// </summary>
	public virtual void QuitBlock()
	{
		if (StayingBlock != null && StayingBlock.StayingNode == this)
		{
			StayingBlock.StayingNode = null;
		}
	}

	public virtual void Lock()
	{
		mLocked = true;
	}

	public virtual void UnLock()
	{
		mLocked = false;
	}

	public virtual void DoIdle()
	{
		if (SceneNode != null && SceneNode.FSM != null)
			SceneNode.FSM.DoIdle();
	}

	public override bool IsInState(GamePuzzleNodeFSM.StateUniqueId id)
	{
		if (SceneNode == null || SceneNode.FSM == null)
			return id == GamePuzzleNodeFSM.StateUniqueId.Idle;
		return SceneNode.FSM.IsInState(id);
	}

	public virtual void OnNewTurn()
	{
		foreach (var state in PuzzleStatus.ToArray())
		{
			state.OnNewTurn();
		}
	}

	public virtual void OnPuzzleEnd()
	{
	}

	/// <summary>
	/// Per frame: a pending auto-pop counts down while the node rests, then pops it.
	/// </summary>
	public virtual void Update(PuzzleSceneInstance.FrameInfo info)
	{
		if (AutoPopDelay > 0f && !mLocked && IsInState(GamePuzzleNodeFSM.StateUniqueId.Idle))
		{
			AutoPopDelay -= Time.deltaTime;
			if (AutoPopDelay <= 0f)
			{
				AutoPopDelay = 0f;
				var m = CreatePoppingMethod(PuzzlePoppingMethod.ElimitateType.SelfPop);
				if (CanPop(m))
					Pop(m);
			}
		}
	}

	public virtual PuzzleNodeInstance GetTouchPuzzleNode(int x, int y)
	{
		return this;
	}

	public virtual PuzzleNodeInstance GetEffectiveNode()
	{
		return this;
	}

	public virtual PuzzlePoppingMethod CreatePoppingMethod(PuzzlePoppingMethod.ElimitateType kind)
	{
		return new PuzzlePoppingMethod(1, Value, Type, kind);
	}

	/// <summary>
	/// Nodes on the four neighbouring blocks.
	/// </summary>
	public List<PuzzleNodeInstance> GetNeighbourNodes()
	{
		var list = new List<PuzzleNodeInstance>();
		if (StayingBlock == null)
			return list;
		foreach (var dir in PuzzleSceneInstance.Dirs)
		{
			var nb = StayingBlock.GetCoordNeighbour(dir);
			if (nb != null && nb.StayingNode != null && nb.StayingNode != this && !list.Contains(nb.StayingNode))
				list.Add(nb.StayingNode);
		}
		return list;
	}

	/// <summary>
	/// Makes the view of every state under the node's view, linked both ways.
	/// </summary>
	public void AttachStateViews()
	{
		if (SceneNode == null)
			return;
		foreach (var state in PuzzleStatus)
		{
			if (state.SceneState != null)
				continue;
			var go = new GameObject("State" + state.State);
			go.AddComponent<RectTransform>();
			GamePuzzleState view;
			switch (state.State)
			{
				case NodeState.Fence:
					// The fence view shows child 0 while thick, child 1 once thin.
					for (int i = 0; i < 2; ++i)
						new GameObject("Fence" + i).transform.SetParent(go.transform, false);
					view = go.AddComponent<GamePuzzleStateFence>();
					break;
				case NodeState.Jam: view = go.AddComponent<GamePuzzleStateJam>(); break;
				case NodeState.Bomb: view = go.AddComponent<GamePuzzleStateBomb>(); break;
				case NodeState.AutoChain: view = go.AddComponent<GamePuzzleStateAutoChain>(); break;
				case NodeState.Helmet: view = go.AddComponent<GamePuzzleStateHelmet>(); break;
				case NodeState.Skill: view = go.AddComponent<GamePuzzleStateSkillPoison>(); break;
				default: view = go.AddComponent<GamePuzzleState>(); break;
			}
			go.transform.SetParent(SceneNode.transform, false);
			view.State = state;
			state.SceneState = view;
		}
	}
}
