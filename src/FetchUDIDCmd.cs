/// <summary>
/// Asks for the user id of this device (a new one on first call).
/// </summary>
public class FetchUDIDCmd : FetchCmd
{
	public string DID;
	public int TotalStar;
	public int Progress;
	public string IconData;

	public FetchUDIDCmd() : base(CmdType.FetchUDID)
	{
	}
}
