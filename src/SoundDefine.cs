namespace SoundDefine
{
	/// <summary>
	/// Sound names shared by the scenes.
	/// </summary>
	public static class SoundNames
	{
	}
}
