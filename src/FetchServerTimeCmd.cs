/// <summary>
/// Asks for the server's time.
/// </summary>
public class FetchServerTimeCmd : FetchCmd
{
	public FetchServerTimeCmd() : base(CmdType.FetchServerTime)
	{
	}
}
