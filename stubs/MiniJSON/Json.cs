// Stand-in for MiniJSON (Calvin Rien's Json.cs): Serialize/Deserialize as the game calls them, done by System.Text.Json.
// Deserialize gives Dictionary<string,object>, List<object>, long (numbers without '.'/exponent), double, string, bool or null,
// and null for text that is not JSON. Serialize writes dictionaries, lists, strings, bools, numbers and null; other objects
// are written as their ToString() string, as MiniJSON does.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Text.Json;

namespace MiniJSON
{
	public static class Json
	{
		public static object Deserialize(string json)
		{
			if (json == null)
				return null;
			try
			{
				using (JsonDocument doc = JsonDocument.Parse(json))
				{
					return ToObject(doc.RootElement);
				}
			}
			catch (JsonException)
			{
				return null;
			}
		}

		public static string Serialize(object obj)
		{
			using (MemoryStream stream = new MemoryStream())
			{
				using (Utf8JsonWriter writer = new Utf8JsonWriter(stream))
				{
					WriteValue(writer, obj);
				}
				return Encoding.UTF8.GetString(stream.ToArray());
			}
		}

		static object ToObject(JsonElement e)
		{
			switch (e.ValueKind)
			{
				case JsonValueKind.Object:
					Dictionary<string, object> dic = new Dictionary<string, object>();
					foreach (JsonProperty p in e.EnumerateObject())
						dic[p.Name] = ToObject(p.Value);
					return dic;
				case JsonValueKind.Array:
					List<object> list = new List<object>();
					foreach (JsonElement item in e.EnumerateArray())
						list.Add(ToObject(item));
					return list;
				case JsonValueKind.String:
					return e.GetString();
				case JsonValueKind.Number:
					string raw = e.GetRawText();
					long l;
					// An integer beyond the long range becomes a double here, and so does one with
					// an exponent but no '.'. MiniJSON parses any number without '.' by
					// Int64.TryParse and so gives 0 for both.
					if (raw.IndexOfAny(new[] { '.', 'e', 'E' }) < 0 && e.TryGetInt64(out l))
						return l;
					return e.GetDouble();
				case JsonValueKind.True:
					return true;
				case JsonValueKind.False:
					return false;
				default:
					return null;
			}
		}

		static void WriteValue(Utf8JsonWriter w, object value)
		{
			if (value == null)
			{
				w.WriteNullValue();
			}
			else if (value is string s)
			{
				w.WriteStringValue(s);
			}
			else if (value is bool b)
			{
				w.WriteBooleanValue(b);
			}
			else if (value is IDictionary dic)
			{
				w.WriteStartObject();
				foreach (DictionaryEntry entry in dic)
				{
					w.WritePropertyName(entry.Key.ToString());
					WriteValue(w, entry.Value);
				}
				w.WriteEndObject();
			}
			else if (value is IList list)
			{
				w.WriteStartArray();
				foreach (object item in list)
					WriteValue(w, item);
				w.WriteEndArray();
			}
			else if (value is char c)
			{
				w.WriteStringValue(c.ToString());
			}
			else if (value is float f)
			{
				if (float.IsFinite(f)) w.WriteNumberValue(f); else w.WriteNullValue();
			}
			else if (value is double d)
			{
				if (double.IsFinite(d)) w.WriteNumberValue(d); else w.WriteNullValue();
			}
			else if (value is decimal m)
			{
				w.WriteNumberValue(m);
			}
			else if (value is int || value is uint || value is long || value is sbyte
				|| value is byte || value is short || value is ushort)
			{
				w.WriteNumberValue(Convert.ToInt64(value, CultureInfo.InvariantCulture));
			}
			else if (value is ulong ul)
			{
				w.WriteNumberValue(ul);
			}
			else
			{
				w.WriteStringValue(value.ToString());
			}
		}
	}
}
