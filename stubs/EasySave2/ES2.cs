// Stand-in for Easy Save 2: the static helpers (file checks) over the stand-in's JSON save files.
using System.IO;

public static class ES2
{
	public static bool Exists(string path)
	{
		return File.Exists(path);
	}
}
