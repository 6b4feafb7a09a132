/// <summary>
/// Changes the user's name on the server.
/// </summary>
public class ChangeNameCmd : UploadCmd
{
	public string NewName;

	public ChangeNameCmd() : base(CmdType.ChangeName)
	{
	}
}
