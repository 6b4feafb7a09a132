/// <summary>
/// Sends stamina a friend asked for.
/// </summary>
public class ConfirmRequestStaminaCmd : UploadCmd
{
	public string FriendUDID;

	public ConfirmRequestStaminaCmd() : base(CmdType.ConfirmRequestStamina)
	{
	}
}
