using System.Collections.Generic;

/// <summary>
/// A friend's public profile as the game server sends it: id, name, JPG icon bytes, cleared level
/// (Progress), total stars and last active time. Rankings sort by Progress, then TotalStar.
/// </summary>
public class FriendInfo {
	public string UDID = string.Empty;
	public string Name = string.Empty;
	public List< byte > Icon = new List< byte >();
	public int Progress = 0;
	public int TotalStar = 0;
	public string ActiveTime = string.Empty;
}
