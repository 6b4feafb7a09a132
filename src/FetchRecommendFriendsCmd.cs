/// <summary>
/// Asks for users who could become friends.
/// </summary>
public class FetchRecommendFriendsCmd : FetchCmd
{
	public FetchRecommendFriendsCmd() : base(CmdType.FetchRecommendFriends)
	{
	}
}
