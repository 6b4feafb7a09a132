/// <summary>
/// Clears the requests friends sent to the user.
/// </summary>
public class DelSocialInfosCmd : UploadCmd
{
	public DelSocialInfosCmd() : base(CmdType.DelSocialInfos)
	{
	}
}
