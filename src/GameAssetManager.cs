using System;
using System.Collections;
using System.IO;
using System.Runtime.CompilerServices;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Text.Json.Serialization.Metadata;
using UnityEngine;
using CitrusFramework;

/// <summary>
/// Asset loader. The "download" checks the data bundles of the local data folder, and the game's
/// data files are read from there; prefabs come from Resources.
/// </summary>
public class GameAssetManager : Singleton<GameAssetManager>
{
	public enum BundleLoadingState
	{
		None,
		VersionMapLoaded,
		BundleTableLoaded,
		Done
	}

	public const string BundleFolder = "assets/abbundlesource";

	//! Folder that holds the data bundles
	public static string DataRoot = AppContext.BaseDirectory;

	// Serialized classes are filled field by field, as the engine's serializer does; a class with
	// no parameterless constructor is created without one.
	private static JsonSerializerOptions smJsonOptions = new JsonSerializerOptions
	{
		IncludeFields = true,
		Converters = { new JsonStringEnumConverter() },
		TypeInfoResolver = new DefaultJsonTypeInfoResolver { Modifiers = { info =>
		{
			if (info.Kind == JsonTypeInfoKind.Object && info.Type.GetConstructor(Type.EmptyTypes) == null)
				info.CreateObject = () => RuntimeHelpers.GetUninitializedObject(info.Type);
		} } }
	};

	private BundleLoadingState mState = BundleLoadingState.None;
	private float mLoadingRate = 0f;
	private bool mDownloading = false;
	private int mBundleCount = 0;

	public void StartDownloading()
	{
		if (mDownloading)
			return;
		mDownloading = true;
		StartCoroutine(crDownload());
	}

	IEnumerator crDownload()
	{
		string folder = Path.Combine(DataRoot, BundleFolder);
		string[] bundles = Directory.Exists(folder) ? Directory.GetFiles(folder, "*", SearchOption.AllDirectories) : new string[0];
		mState = BundleLoadingState.VersionMapLoaded;
		yield return null;

		mState = BundleLoadingState.BundleTableLoaded;
		for (int i = 0; i < bundles.Length; ++i)
		{
			mLoadingRate = (i + 1) / (float)bundles.Length;
			yield return null;
		}
		mBundleCount = bundles.Length;
		mLoadingRate = 1f;
		mState = BundleLoadingState.Done;
	}

	public bool IsDownloadEnd()
	{
		return mState == BundleLoadingState.Done;
	}

	public float GetBundleLoadingRate()
	{
		return mLoadingRate;
	}

	public BundleLoadingState GetBundleLoadingState()
	{
		return mState;
	}

	public string GetBundleVersionAndId()
	{
		return Application.version + "(" + mBundleCount + ")";
	}

	/// <summary>
	/// Full path of a data file of the bundles.
	/// </summary>
	public static string GetDataPath(string path)
	{
		return Path.Combine(DataRoot, path);
	}

	/// <summary>
	/// GameObjects come from Resources; data assets are read from their JSON file. Null when the
	/// asset is missing.
	/// </summary>
	public T LoadAsset<T>(string path, bool async) where T : UnityEngine.Object
	{
		if (typeof(T) == typeof(GameObject))
			return Resources.Load<T>(path);
		string file = GetDataPath(path);
		if (!File.Exists(file))
			return null;
		T asset = JsonSerializer.Deserialize<T>(File.ReadAllText(file), smJsonOptions);
		asset.name = Path.GetFileName(path);
		return asset;
	}

	public static GameObject LoadPrefab(string path, bool async)
	{
		return Resources.Load<GameObject>(path);
	}

	public static GameObject LoadGameObject(string path, bool async)
	{
		GameObject prefab = LoadPrefab(path, async);
		return prefab == null ? null : UnityEngine.Object.Instantiate(prefab);
	}

	public static GameObject LoadUIGameObject(string path, bool async)
	{
		return LoadGameObject("UI/" + path, async);
	}
}
