// Stand-in for JSONObject (Defective Studios' JSONObject for Unity): a mutable JSON tree with the library's public
// fields (type, list, keys, str, n, i, b) and members the game calls. Parsing is done by System.Text.Json.
// Unlike the library, `n` is a double (the game casts it to int/long, and reads tick counts through it), and `str`
// holds the unescaped string.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Text.Json;

public class JSONObject
{
	public enum Type { NULL, STRING, NUMBER, OBJECT, ARRAY, BOOL, BAKED }

	public Type type = Type.NULL;
	public List<JSONObject> list;
	public List<string> keys;
	public string str;
	public double n;
	public bool useInt;
	public long i;
	public bool b;

	public JSONObject()
	{
	}

	public JSONObject(Type t)
	{
		type = t;
		if (t == Type.ARRAY)
		{
			list = new List<JSONObject>();
		}
		else if (t == Type.OBJECT)
		{
			list = new List<JSONObject>();
			keys = new List<string>();
		}
	}

	public JSONObject(bool value)
	{
		type = Type.BOOL;
		b = value;
	}

	public JSONObject(float value)
	{
		type = Type.NUMBER;
		n = value;
		i = (long)value;
	}

	public JSONObject(double value)
	{
		type = Type.NUMBER;
		n = value;
		i = (long)value;
	}

	public JSONObject(int value) : this((long)value)
	{
	}

	public JSONObject(long value)
	{
		type = Type.NUMBER;
		n = value;
		i = value;
		useInt = true;
	}

	public JSONObject(Dictionary<string, string> dic) : this(Type.OBJECT)
	{
		foreach (KeyValuePair<string, string> kv in dic)
			AddField(kv.Key, CreateStringObject(kv.Value));
	}

	public JSONObject(JSONObject[] objs) : this(Type.ARRAY)
	{
		list.AddRange(objs);
	}

	// Parses `str`; bad JSON gives a NULL object (the library logs and does the same). maxDepth etc. are accepted and ignored.
	public JSONObject(string str, int maxDepth = -2, bool storeExcessLevels = false, bool strict = false)
	{
		if (string.IsNullOrEmpty(str))
			return;
		try
		{
			using (JsonDocument doc = JsonDocument.Parse(str))
			{
				CopyFrom(FromElement(doc.RootElement));
			}
		}
		catch (JsonException)
		{
			Log("JSONObject: improper JSON formatting: " + str);
		}
	}

	public static JSONObject Create()
	{
		return new JSONObject();
	}

	public static JSONObject Create(Type t)
	{
		return new JSONObject(t);
	}

	public static JSONObject Create(bool val)
	{
		return new JSONObject(val);
	}

	public static JSONObject Create(float val)
	{
		return new JSONObject(val);
	}

	public static JSONObject Create(long val)
	{
		return new JSONObject(val);
	}

	public static JSONObject Create(int val)
	{
		return new JSONObject((long)val);
	}

	public static JSONObject Create(string val, int maxDepth = -2, bool storeExcessLevels = false, bool strict = false)
	{
		return new JSONObject(val, maxDepth, storeExcessLevels, strict);
	}

	public static JSONObject Create(Dictionary<string, string> dic)
	{
		return new JSONObject(dic);
	}

	public static JSONObject CreateStringObject(string val)
	{
		JSONObject obj = new JSONObject();
		obj.type = Type.STRING;
		obj.str = val;
		return obj;
	}

	public static JSONObject obj { get { return new JSONObject(Type.OBJECT); } }
	public static JSONObject arr { get { return new JSONObject(Type.ARRAY); } }

	public bool IsNull { get { return type == Type.NULL; } }

	public int Count { get { return list == null ? -1 : list.Count; } }
	public float f { get { return (float)n; } }

	public bool HasField(string name)
	{
		return type == Type.OBJECT && keys != null && keys.Contains(name);
	}

	// The field's value, or null when missing or when this is no object.
	public JSONObject GetField(string name)
	{
		if (type != Type.OBJECT || keys == null)
			return null;
		int index = keys.IndexOf(name);
		return index < 0 ? null : list[index];
	}

	public JSONObject this[string name]
	{
		get { return GetField(name); }
		set { SetField(name, value); }
	}

	public JSONObject this[int index]
	{
		get { return (list != null && index >= 0 && index < list.Count) ? list[index] : null; }
		set
		{
			if (list != null && index >= 0 && index < list.Count)
				list[index] = value;
		}
	}

	public void Add(JSONObject obj)
	{
		if (obj == null)
			return;
		if (type != Type.ARRAY)
		{
			type = Type.ARRAY;
			if (list == null)
				list = new List<JSONObject>();
			keys = null;
		}
		list.Add(obj);
	}

	public void Add(bool val) { Add(new JSONObject(val)); }
	public void Add(float val) { Add(new JSONObject(val)); }
	public void Add(long val) { Add(new JSONObject(val)); }
	public void Add(int val) { Add(new JSONObject((long)val)); }
	public void Add(string val) { Add(CreateStringObject(val)); }

	public void AddField(string name, JSONObject obj)
	{
		if (obj == null)
			return;
		if (type != Type.OBJECT)
		{
			if (keys == null)
				keys = new List<string>();
			if (type == Type.ARRAY)
			{
				for (int k = 0; k < list.Count; k++)
					keys.Add(k.ToString(CultureInfo.InvariantCulture));
			}
			else if (list == null)
			{
				list = new List<JSONObject>();
			}
			type = Type.OBJECT;
		}
		keys.Add(name);
		list.Add(obj);
	}

	public void AddField(string name, bool val) { AddField(name, new JSONObject(val)); }
	public void AddField(string name, float val) { AddField(name, new JSONObject(val)); }
	public void AddField(string name, double val) { AddField(name, new JSONObject(val)); }
	public void AddField(string name, int val) { AddField(name, new JSONObject((long)val)); }
	public void AddField(string name, long val) { AddField(name, new JSONObject(val)); }
	public void AddField(string name, string val) { AddField(name, CreateStringObject(val)); }

	public void SetField(string name, JSONObject obj)
	{
		if (HasField(name))
		{
			list.RemoveAt(keys.IndexOf(name));
			keys.Remove(name);
		}
		AddField(name, obj);
	}

	public void SetField(string name, bool val) { SetField(name, new JSONObject(val)); }
	public void SetField(string name, float val) { SetField(name, new JSONObject(val)); }
	public void SetField(string name, int val) { SetField(name, new JSONObject((long)val)); }
	public void SetField(string name, long val) { SetField(name, new JSONObject(val)); }
	public void SetField(string name, string val) { SetField(name, CreateStringObject(val)); }

	public void Clear()
	{
		type = Type.NULL;
		list = null;
		keys = null;
		str = string.Empty;
		n = 0;
		i = 0;
		b = false;
		useInt = false;
	}

	public JSONObject Copy()
	{
		return Create(Print());
	}

	// Object fields as strings: strings as they are, numbers and bools printed; other values are left out.
	public Dictionary<string, string> ToDictionary()
	{
		if (type != Type.OBJECT)
			return null;
		Dictionary<string, string> result = new Dictionary<string, string>();
		for (int k = 0; k < list.Count; k++)
		{
			JSONObject val = list[k];
			switch (val.type)
			{
				case Type.STRING:
					result[keys[k]] = val.str;
					break;
				case Type.NUMBER:
					result[keys[k]] = val.useInt ? val.i.ToString(CultureInfo.InvariantCulture) : val.n.ToString("R", CultureInfo.InvariantCulture);
					break;
				case Type.BOOL:
					result[keys[k]] = val.b + "";
					break;
			}
		}
		return result;
	}

	public string Print(bool pretty = false)
	{
		using (MemoryStream stream = new MemoryStream())
		{
			using (Utf8JsonWriter writer = new Utf8JsonWriter(stream, new JsonWriterOptions { Indented = pretty }))
			{
				Write(writer);
			}
			return Encoding.UTF8.GetString(stream.ToArray());
		}
	}

	public override string ToString()
	{
		return Print();
	}

	public string ToString(bool pretty)
	{
		return Print(pretty);
	}

	void Write(Utf8JsonWriter w)
	{
		switch (type)
		{
			case Type.STRING:
				w.WriteStringValue(str ?? string.Empty);
				break;
			case Type.NUMBER:
				if (useInt)
					w.WriteNumberValue(i);
				else if (double.IsFinite(n))
					w.WriteNumberValue(n);
				else
					w.WriteNullValue();
				break;
			case Type.BOOL:
				w.WriteBooleanValue(b);
				break;
			case Type.OBJECT:
				w.WriteStartObject();
				for (int k = 0; k < list.Count; k++)
				{
					w.WritePropertyName(keys[k]);
					if (list[k] == null) w.WriteNullValue(); else list[k].Write(w);
				}
				w.WriteEndObject();
				break;
			case Type.ARRAY:
				w.WriteStartArray();
				foreach (JSONObject item in list)
				{
					if (item == null) w.WriteNullValue(); else item.Write(w);
				}
				w.WriteEndArray();
				break;
			case Type.BAKED:
				// WriteRawValue checks that str is a single valid JSON value and throws
				// ArgumentException if it is not. A null str is written as null. The library
				// appends baked text unchecked.
				w.WriteRawValue(str ?? "null");
				break;
			default:
				w.WriteNullValue();
				break;
		}
	}

	static JSONObject FromElement(JsonElement e)
	{
		switch (e.ValueKind)
		{
			case JsonValueKind.Object:
				JSONObject o = new JSONObject(Type.OBJECT);
				foreach (JsonProperty p in e.EnumerateObject())
				{
					o.keys.Add(p.Name);
					o.list.Add(FromElement(p.Value));
				}
				return o;
			case JsonValueKind.Array:
				JSONObject a = new JSONObject(Type.ARRAY);
				foreach (JsonElement item in e.EnumerateArray())
					a.list.Add(FromElement(item));
				return a;
			case JsonValueKind.String:
				return CreateStringObject(e.GetString());
			case JsonValueKind.Number:
				JSONObject num = new JSONObject(Type.NUMBER);
				long l;
				string raw = e.GetRawText();
				if (raw.IndexOfAny(new[] { '.', 'e', 'E' }) < 0 && e.TryGetInt64(out l))
				{
					num.i = l;
					num.n = l;
					num.useInt = true;
				}
				else
				{
					num.n = e.GetDouble();
					num.i = (long)num.n;
				}
				return num;
			case JsonValueKind.True:
				return new JSONObject(true);
			case JsonValueKind.False:
				return new JSONObject(false);
			default:
				return new JSONObject(Type.NULL);
		}
	}

	void CopyFrom(JSONObject o)
	{
		type = o.type;
		list = o.list;
		keys = o.keys;
		str = o.str;
		n = o.n;
		i = o.i;
		b = o.b;
		useInt = o.useInt;
	}

	static void Log(string msg)
	{
		Console.Error.WriteLine(msg);
	}
}
