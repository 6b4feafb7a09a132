/// <summary>
/// A command that changes data on the server. UDID is the current user's id; it is not sent without one.
/// </summary>
public class UploadCmd : ProtocolMessage
{
	public string UDID;

	public UploadCmd(CmdType type) : base(type)
	{
		UDID = UserStatusManager.Instance.GetCurrentUserId();
	}
}
