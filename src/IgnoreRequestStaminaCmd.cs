/// <summary>
/// Ignores a friend's stamina request.
/// </summary>
public class IgnoreRequestStaminaCmd : UploadCmd
{
	public string FriendUDID;

	public IgnoreRequestStaminaCmd() : base(CmdType.IgnoreRequestStamina)
	{
	}
}
