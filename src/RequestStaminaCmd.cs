/// <summary>
/// Asks a friend for stamina.
/// </summary>
public class RequestStaminaCmd : UploadCmd
{
	public string FriendUDID;

	public RequestStaminaCmd() : base(CmdType.RequestStamina)
	{
	}
}
