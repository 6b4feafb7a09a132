using System.Collections.Generic;

/// <summary>
/// Nodes popped together by one cause (a tap, an item). The subclass fills the list in Setup;
/// Pop pops the list and the neighbours it reaches, then PostPop scores the group.
/// </summary>
public abstract class PuzzlePopGroup
{
	protected PuzzleNodeInstance mTrigger;
	protected PuzzleBlockInstance mTriggerBlock;
	protected List<PuzzleNodeInstance> mPopList = new List<PuzzleNodeInstance>();

	/// <summary>
	/// Neighbours hit by the pop, with the method that reaches each.
	/// </summary>
	protected List<KeyValuePair<PuzzleNodeInstance, PuzzlePoppingMethod>> mExtraPopList = new List<KeyValuePair<PuzzleNodeInstance, PuzzlePoppingMethod>>();

	private PuzzlePoppingMethod mPoppingMethod;

	/// <summary>
	/// Does not call Setup: subclasses call it once their own settings are in.
	/// </summary>
	public PuzzlePopGroup(PuzzleNodeInstance trigger)
	{
		mTrigger = trigger;
		mTriggerBlock = trigger != null ? trigger.StayingBlock : null;
	}

	public List<PuzzleNodeInstance> PopList
	{
		get { return mPopList; }
	}

	public PuzzleNodeInstance Trigger
	{
		get { return mTrigger; }
	}

	public PuzzleBlockInstance TriggerBlock
	{
		get { return mTriggerBlock; }
	}

	protected virtual void Setup()
	{
		if (!mPopList.Contains(mTrigger))
			mPopList.Add(mTrigger);
	}

	/// <summary>
	/// Collects the neighbours of popping nodes that a neighbour pop reaches.
	/// </summary>
	protected void InitExtraPopList()
	{
		mExtraPopList.Clear();
		var method = GetPoppingMethod();
		foreach (var node in mPopList)
		{
			if (!node.CanPopNeighbour(method))
				continue;
			foreach (var nb in node.GetNeighbourNodes())
			{
				if (mPopList.Contains(nb) || mExtraPopList.Exists(p => p.Key == nb))
					continue;
				var m = method.ForNeighbour(node);
				if (nb.CanPoppedByNeighbour(m))
					mExtraPopList.Add(new KeyValuePair<PuzzleNodeInstance, PuzzlePoppingMethod>(nb, m));
			}
		}
	}

	/// <summary>
	/// Pops the collected neighbours, once.
	/// </summary>
	protected void PopExtra()
	{
		var list = mExtraPopList.ToArray();
		mExtraPopList.Clear();
		foreach (var p in list)
		{
			if (p.Key.StayingBlock != null)
				p.Key.Pop(p.Value);
		}
	}

	protected virtual PuzzlePoppingMethod CreatePoppingMethod()
	{
		var pop = mTrigger.CreatePoppingMethod(PuzzlePoppingMethod.ElimitateType.Chain);
		pop.PoppingGroup = this;
		return pop;
	}

	public PuzzlePoppingMethod GetPoppingMethod()
	{
		if (mPoppingMethod == null)
			mPoppingMethod = CreatePoppingMethod();
		return mPoppingMethod;
	}

	public virtual bool CanPop()
	{
		var method = GetPoppingMethod();
		foreach (var node in mPopList)
		{
			if (!node.CanPop(method))
				return false;
		}
		return mPopList.Count > 0;
	}

	public virtual void Pop(bool delay = true)
	{
		var method = GetPoppingMethod();
		foreach (var node in mPopList.ToArray())
		{
			node.Pop(method);
		}
		PopExtra();
		PostPop();
	}

	public virtual bool IsMergeToItem()
	{
		return false;
	}

	/// <summary>
	/// Scores the group and tells the scene.
	/// </summary>
	protected virtual void PostPop()
	{
		if (mTriggerBlock != null && GameMain.Instance != null)
			GameMain.Instance.OnNodeListPopped(mTriggerBlock, this);
	}

	public int GetPopScore()
	{
		if (mPopList.Count == 0)
			return 0;
		return (int)GameFormulaManager.GetResult(GameFormulaManager.FormulaName.NormalNodeAddScore, new float[] { mPopList.Count });
	}

	/// <summary>
	/// Delay before the node views pop.
	/// </summary>
	public float GetPopDelay()
	{
		return 0f;
	}
}
