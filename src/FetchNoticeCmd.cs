/// <summary>
/// Asks for notices newer than the last one seen.
/// </summary>
public class FetchNoticeCmd : FetchCmd
{
	public string Version;
	public int Progress;
	public string Lang;
	public string LastNoticeID;

	public FetchNoticeCmd() : base(CmdType.FetchNotice)
	{
	}
}
