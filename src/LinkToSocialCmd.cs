/// <summary>
/// Links the user id to a social account.
/// </summary>
public class LinkToSocialCmd : UploadCmd
{
	public string SocialId;
	public string SocialType;

	public LinkToSocialCmd() : base(CmdType.LinkToSocial)
	{
	}
}
