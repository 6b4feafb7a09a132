/// <summary>
/// A command that reads from the server. UDID is the current user's id (empty before FetchUDID).
/// </summary>
public class FetchCmd : ProtocolMessage
{
	public string UDID;

	public FetchCmd(CmdType type) : base(type)
	{
		UDID = UserStatusManager.Instance.GetCurrentUserId();
	}
}
