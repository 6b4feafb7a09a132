using System.Collections.Generic;

/// <summary>
/// Adds the users linked to these Facebook ids as friends.
/// </summary>
public class AddFacebookFriendCmd : UploadCmd
{
	public List<string> FriendFacebookID;

	public AddFacebookFriendCmd() : base(CmdType.AddFacebookFriend)
	{
	}
}
