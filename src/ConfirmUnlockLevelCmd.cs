/// <summary>
/// Unlocks a level a friend asked for.
/// </summary>
public class ConfirmUnlockLevelCmd : UploadCmd
{
	public string FriendUDID;
	public int LevelId;

	public ConfirmUnlockLevelCmd() : base(CmdType.ConfirmUnlockLevel)
	{
	}
}
