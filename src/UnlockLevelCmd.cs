/// <summary>
/// Asks a friend to unlock a level.
/// </summary>
public class UnlockLevelCmd : UploadCmd
{
	public string FriendUDID;
	public int LevelId;

	public UnlockLevelCmd() : base(CmdType.UnlockLevel)
	{
	}
}
