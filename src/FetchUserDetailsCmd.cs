using System.Collections.Generic;

/// <summary>
/// Asks for the info of these users.
/// </summary>
public class FetchUserDetailsCmd : FetchCmd
{
	public List<string> UserUDIDs;

	public FetchUserDetailsCmd() : base(CmdType.FetchUserDetails)
	{
	}
}
