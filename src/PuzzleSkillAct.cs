using CitrusFramework;

/// <summary>
/// One use of a skill on the board: the player picks a node (the act is the screen picker), the
/// pet casts, and when the cast lands (CastSkillDoneEvent) the act hits the picked block.
/// </summary>
public class PuzzleSkillAct : GameMain.ScreenPicker
{
	protected GameDataSkill.SkillActData mData;
	protected PuzzleNodeInstance mPickNode;
	protected bool mListening;

	public PuzzleSkillAct(GameDataSkill.SkillActData data)
	{
		mData = data;
	}

	public int Damage()
	{
		return mData != null ? mData.Damage : 1;
	}

	/// <summary>
	/// The act lands on the block: a picked node that the skill can pop is hit, and the caster's
	/// charge is spent.
	/// </summary>
	public virtual void UseFromBlock(PuzzleBlockInstance block)
	{
		StopListening();
		var main = GameMain.Instance;
		var ally = main.GetScene() != null ? main.GetScene().GetAlly() : null;
		if (ally != null)
			ally.OnSkillUsed();
	}

	/// <summary>
	/// Takes the pick when the node is a target; the caster then plays the cast.
	/// </summary>
	public virtual bool OnPickNode(PuzzleNodeInstance node)
	{
		if (node == null || !IsTargetNode(node))
			return false;
		mPickNode = node;
		// Held still until the cast lands.
		node.Lock();
		StartListening();
		return true;
	}

	public virtual bool DarkOnPanOrNode()
	{
		return true;
	}

	public virtual bool IsTargetNode(PuzzleNodeInstance node)
	{
		return node.StayingBlock != null && node.CanBePopped();
	}

	/// <summary>
	/// The cast has landed; by default the picked node is popped by the skill.
	/// </summary>
	public virtual void CastingSkill(CharacterAnimControll.CastSkillDoneEvent e)
	{
		var node = mPickNode;
		var block = node != null ? node.StayingBlock : null;
		if (node != null)
			node.UnLock();
		if (node != null && block != null)
		{
			var m = node.CreatePoppingMethod(PuzzlePoppingMethod.ElimitateType.Skill);
			m.Damage = Damage();
			if (node.CanPop(m))
				node.Pop(m);
		}
		UseFromBlock(block);
	}

	protected void StartListening()
	{
		if (mListening)
			return;
		mListening = true;
		CitrusEventManager.instance.AddListener<CharacterAnimControll.CastSkillDoneEvent>(OnCastSkillDone);
	}

	protected void StopListening()
	{
		if (!mListening)
			return;
		mListening = false;
		CitrusEventManager.instance.RemoveListener<CharacterAnimControll.CastSkillDoneEvent>(OnCastSkillDone);
	}

	void OnCastSkillDone(CharacterAnimControll.CastSkillDoneEvent e)
	{
		StopListening();
		if (mPickNode != null)
			CastingSkill(e);
	}
}
