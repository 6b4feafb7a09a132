/// <summary>
/// One row of a level leaderboard: player id, name, score (as text, int.Parse'd for sorting) and
/// picture URL.
/// </summary>
public class FriendScore {
	public string UDID = string.Empty;
	public string Name = string.Empty;
	public string Score = "0";
	public string Image = string.Empty;
}
