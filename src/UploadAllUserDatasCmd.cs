/// <summary>
/// Uploads the user's data.
/// </summary>
public class UploadAllUserDatasCmd : UploadCmd
{
	public UploadAllUserDatasCmd() : base(CmdType.UploadData)
	{
	}
}
