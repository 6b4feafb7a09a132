/// <summary>
/// Sends the user's score of a level.
/// </summary>
public class UpdateScoreCmd : UploadCmd
{
	public string LevelId;
	public string Score;

	public UpdateScoreCmd() : base(CmdType.UpdateScore)
	{
	}
}
