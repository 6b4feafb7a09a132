// Stand-in for the Vungle SDK: the game only initialises it and forwards pause/resume; no-ops.
public static class Vungle
{
	public static void init(string androidAppId, string iosAppId, string winAppId) { }
	public static void onPause() { }
	public static void onResume() { }
}
