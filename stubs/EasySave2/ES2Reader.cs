// Stand-in for Easy Save 2: ES2Reader reads tagged values from a real file (one JSON object per
// file, tag -> value, see ES2File). The whole file is read when the reader is created.
using System;
using System.Collections.Generic;
using System.Text.Json;
using System.Text.Json.Nodes;

public class ES2Reader : IDisposable
{
	private readonly Dictionary<string, JsonNode> mTags;

	public string Path { get; private set; }

	private ES2Reader(string path)
	{
		Path = path;
		mTags = ES2File.Load(path);
	}

	public static ES2Reader Create(string path)
	{
		return new ES2Reader(path);
	}

	public bool TagExists(string tag)
	{
		return mTags.ContainsKey(tag);
	}

	public T Read<T>(string tag)
	{
		return Get<T>(tag);
	}

	public List<T> ReadList<T>(string tag)
	{
		return Get<List<T>>(tag) ?? new List<T>();
	}

	public Dictionary<TKey, TValue> ReadDictionary<TKey, TValue>(string tag)
	{
		return Get<Dictionary<TKey, TValue>>(tag) ?? new Dictionary<TKey, TValue>();
	}

	private T Get<T>(string tag)
	{
		JsonNode node;
		if (!mTags.TryGetValue(tag, out node))
			throw new KeyNotFoundException("ES2: tag '" + tag + "' not found in " + Path);
		return node == null ? default(T) : node.Deserialize<T>(ES2File.Options);
	}

	public void Dispose()
	{
	}
}
