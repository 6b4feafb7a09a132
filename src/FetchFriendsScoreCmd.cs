using System.Collections.Generic;

/// <summary>
/// Asks for the friends' scores of a level.
/// </summary>
public class FetchFriendsScoreCmd : FetchCmd
{
	public string LevelId;
	public List<string> FriendIDs;

	public FetchFriendsScoreCmd() : base(CmdType.FetchFriendsScore)
	{
	}
}
