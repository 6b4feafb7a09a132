/// <summary>
/// The player's social account id: the Facebook id saved with the user at login.
/// </summary>
public static class SocialUtility
{
	public static bool FaccbookIdExsits()
	{
		return UserStatusManager.Instance.FBIdExsits();
	}

	public static string FacebookId()
	{
		return UserStatusManager.Instance.GetCurrentUserFBId();
	}
}
