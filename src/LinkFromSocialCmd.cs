/// <summary>
/// Asks for the user id linked to a social account.
/// </summary>
public class LinkFromSocialCmd : FetchCmd
{
	public string SocialId;
	public string SocialType;

	public LinkFromSocialCmd() : base(CmdType.LinkFromSocial)
	{
	}
}
