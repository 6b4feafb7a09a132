using System.Collections.Generic;

/// <summary>
/// Asks for the info of these friends.
/// </summary>
public class FetchFriendsCmd : FetchCmd
{
	public List<string> FriendUDIDs;

	public FetchFriendsCmd() : base(CmdType.FetchFriends)
	{
	}
}
