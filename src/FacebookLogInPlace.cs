/// <summary>
/// Where a Facebook login was asked from.
/// </summary>
public enum FacebookLogInPlace
{
	None,
	AskForStamina,
	SendStamina,
	AskForUnlock,
	Share,
}
