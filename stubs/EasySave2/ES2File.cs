// Stand-in for Easy Save 2: the file format shared by ES2Reader and ES2Writer.
// A save file is one UTF-8 JSON object mapping each tag to its value as System.Text.Json writes it
// (lists as arrays, dictionaries as objects with string keys).
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using System.Text.Json.Nodes;

internal static class ES2File
{
	internal static readonly JsonSerializerOptions Options = new JsonSerializerOptions
	{
		IncludeFields = true,
		WriteIndented = true,
	};

	// Tags of the file, or an empty set when the file is missing. A damaged file throws.
	internal static Dictionary<string, JsonNode> Load(string path)
	{
		var tags = new Dictionary<string, JsonNode>();
		if (!File.Exists(path))
			return tags;
		var root = JsonNode.Parse(File.ReadAllText(path)) as JsonObject;
		if (root == null)
			throw new IOException("ES2: not a save file: " + path);
		foreach (var pair in root)
			tags[pair.Key] = pair.Value?.DeepClone();
		return tags;
	}

	// Writes through a temporary file so an interrupted save leaves the old file whole.
	internal static void Store(string path, Dictionary<string, JsonNode> tags)
	{
		var root = new JsonObject();
		foreach (var pair in tags)
			root[pair.Key] = pair.Value?.DeepClone();
		string dir = Path.GetDirectoryName(Path.GetFullPath(path));
		if (!string.IsNullOrEmpty(dir))
			Directory.CreateDirectory(dir);
		string temp = path + ".tmp";
		File.WriteAllText(temp, root.ToJsonString(Options));
		File.Move(temp, path, true);
	}
}
