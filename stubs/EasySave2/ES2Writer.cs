// Stand-in for Easy Save 2: ES2Writer collects tagged values and writes them to a real file on
// Save() (one JSON object per file, tag -> value, see ES2File). Tags already in the file and not
// written again are kept, as Easy Save 2 keeps them; a written tag replaces the old value.
using System;
using System.Collections.Generic;
using System.Text.Json;
using System.Text.Json.Nodes;

public class ES2Writer : IDisposable
{
	private readonly Dictionary<string, JsonNode> mTags = new Dictionary<string, JsonNode>();

	public string Path { get; private set; }

	private ES2Writer(string path)
	{
		Path = path;
	}

	public static ES2Writer Create(string path)
	{
		return new ES2Writer(path);
	}

	public void Write<T>(T param, string tag)
	{
		mTags[tag] = JsonSerializer.SerializeToNode(param, ES2File.Options);
	}

	public void Write<T>(List<T> param, string tag)
	{
		mTags[tag] = JsonSerializer.SerializeToNode(param, ES2File.Options);
	}

	public void Write<TKey, TValue>(Dictionary<TKey, TValue> param, string tag)
	{
		mTags[tag] = JsonSerializer.SerializeToNode(param, ES2File.Options);
	}

	// Merges the written tags into the file and writes it.
	public void Save()
	{
		Dictionary<string, JsonNode> tags;
		try
		{
			tags = ES2File.Load(Path);
		}
		catch (Exception)
		{
			// A damaged file is replaced.
			tags = new Dictionary<string, JsonNode>();
		}
		foreach (var pair in mTags)
			tags[pair.Key] = pair.Value;
		ES2File.Store(Path, tags);
	}

	public void Dispose()
	{
	}
}
