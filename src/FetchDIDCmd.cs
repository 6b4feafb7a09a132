/// <summary>
/// Asks for the device id kept with the user id.
/// </summary>
public class FetchDIDCmd : FetchCmd
{
	public FetchDIDCmd() : base(CmdType.FetchDID)
	{
	}
}
