/// <summary>
/// Asks a user to become a friend.
/// </summary>
public class AddFriendCmd : UploadCmd
{
	public string FriendUDID;

	public AddFriendCmd() : base(CmdType.AddFriend)
	{
	}
}
