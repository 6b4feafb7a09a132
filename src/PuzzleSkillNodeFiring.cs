/// <summary>
/// Holds a pending skill state and, once the base checks pass and that skill's counter is above
/// zero, expands into a forced Fire node keyed by the skill's id; it can always be dropped.
/// </summary>
public class PuzzleSkillNodeFiring : PuzzleNodeExpending
{
    public PuzzleSkillNodeFiring(PuzzleNodeInstance.NodeKey key, PuzzleBlock block, System.Collections.Generic.List<PuzzleBlock> subBlocks) : base(key, block, subBlocks) { }

    public override PuzzleNodeInstance.NodeKey GetExpandKey()
    {
        PuzzleNodeInstance.NodeKey key = new PuzzleNodeInstance.NodeKey();
        key.Prop.Type = PuzzleNodeInstance.NodeType.Fire;
        PuzzleState pending = PuzzleStatus.Find(s => s.State == PuzzleNodeInstance.NodeState.Skill);
        // The fired node's key carries the pending skill's id, which ties the expansion to this
        // skill.
        key.States.Add(new PuzzleNodeInstance.StateKey(PuzzleNodeInstance.NodeState.Skill, 0, (pending as PuzzleStateSkill).Skill.SkillId()));
        key.Force = true;

        return key;
    }

    public override bool CanExpand()
    {
        PuzzleState state = PuzzleStatus.Find(s => s.State == PuzzleNodeInstance.NodeState.Skill);
        // A counter of 0 blocks expansion even when the base allows it.
        return base.CanExpand() && state.Counter > 0;
    }

    public override bool CanDrop()
    {
        return true;
    }

    public override bool IsSkillNode()
    {
        return true;
    }
}
