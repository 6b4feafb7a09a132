/// <summary>
/// Asks for the user's own info (icon, active time).
/// </summary>
public class FetchUserInfoCmd : FetchCmd
{
	public FetchUserInfoCmd() : base(CmdType.FetchUserInfo)
	{
	}
}
