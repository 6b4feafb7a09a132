/// <summary>
/// Asks for the best scores of a level.
/// </summary>
public class FetchRankCmd : FetchCmd
{
	public string LevelId;

	public FetchRankCmd() : base(CmdType.FetchRank)
	{
	}
}
