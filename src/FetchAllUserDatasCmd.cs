/// <summary>
/// Asks for the user's data kept on the server (items).
/// </summary>
public class FetchAllUserDatasCmd : FetchCmd
{
	public FetchAllUserDatasCmd() : base(CmdType.FetchData)
	{
	}
}
