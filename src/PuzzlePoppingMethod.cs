/// <summary>
/// How a node is being popped: by what, with which colour, for how much damage, and as part of
/// which group.
/// </summary>
public class PuzzlePoppingMethod
{
	public enum ElimitateType
	{
		PlayerClick,
		GameStart,
		Bottom,
		Chain,
		Item,
		PuzzleItem,
		Skill,
		SelfPop,
	}

	public int Damage;
	public PuzzleNodeInstance.NodeValue Value;
	public PuzzleNodeInstance.NodeType Type;
	public ElimitateType PoppingType;

	/// <summary>
	/// Non-null when the pop comes from a popped neighbour.
	/// </summary>
	public PuzzleNode NeighbourPopNode;

	public PuzzlePopGroup PoppingGroup;

	public bool DoPoppingEff = true;

	public PuzzlePoppingMethod(int damage, PuzzleNodeInstance.NodeValue value, PuzzleNodeInstance.NodeType type, ElimitateType kind)
	{
		Damage = damage;
		Value = value;
		Type = type;
		PoppingType = kind;
	}

	/// <summary>
	/// Same method, as it reaches a neighbour of the popped node.
	/// </summary>
	public PuzzlePoppingMethod ForNeighbour(PuzzleNodeInstance from)
	{
		var m = new PuzzlePoppingMethod(Damage, Value, Type, PoppingType);
		m.NeighbourPopNode = from;
		m.PoppingGroup = PoppingGroup;
		m.DoPoppingEff = DoPoppingEff;
		return m;
	}
}
