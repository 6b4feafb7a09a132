/// <summary>
/// What a Facebook share is about.
/// </summary>
public enum FacebookShareMode
{
	None,
	PassLevel,
	PassFriend,
	GetCharacter,
}
