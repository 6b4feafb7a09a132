/// <summary>
/// Accepts a friend request.
/// </summary>
public class ConfirmAddFriendCmd : UploadCmd
{
	public string FriendUDID;

	public ConfirmAddFriendCmd() : base(CmdType.ConfirmAddFriend)
	{
	}
}
