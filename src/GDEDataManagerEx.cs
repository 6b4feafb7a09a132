using System.IO;
using GameDataEditor;

/// <summary>
/// Loads the Game Data Editor data file once, from the downloaded bundles.
/// </summary>
public static class GDEDataManagerEx
{
	private static string mLoadedPath;

	/// <summary>
	/// A second call for the same file does nothing.
	/// </summary>
	public static bool InitData(string bundlePath)
	{
		string path = Path.GetFullPath(GameAssetManager.GetDataPath(bundlePath));
		if (path == mLoadedPath)
			return true;

		if (!GDEDataManager.Init(path))
		{
			GameDebug.LogError("GDEDataManagerEx: can't load game data " + path);
			return false;
		}
		mLoadedPath = path;
		return true;
	}
}
