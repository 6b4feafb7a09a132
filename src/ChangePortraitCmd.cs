/// <summary>
/// Tells the server the portrait changed.
/// </summary>
public class ChangePortraitCmd : UploadCmd
{
	public ChangePortraitCmd() : base(CmdType.ChangePortrait)
	{
	}
}
