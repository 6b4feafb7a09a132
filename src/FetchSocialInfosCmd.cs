/// <summary>
/// Asks for the requests friends sent to the user.
/// </summary>
public class FetchSocialInfosCmd : FetchCmd
{
	public FetchSocialInfosCmd() : base(CmdType.FetchSocialInfos)
	{
	}
}
