// Stand-in for the AppLovin SDK: the game only initialises it; a no-op.
public static class AppLovin
{
	public static void InitializeSdk() { }
}
