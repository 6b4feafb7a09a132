/// <summary>
/// Removes a friend.
/// </summary>
public class DelFriendCmd : UploadCmd
{
	public string FriendUDID;

	public DelFriendCmd() : base(CmdType.DelFriend)
	{
	}
}
