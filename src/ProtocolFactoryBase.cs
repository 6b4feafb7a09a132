using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using MiniJSON;

/// <summary>
/// Wire format of the commands: a JSON object {"Cmd": "&lt;CmdType name&gt;", "UDID": ..., &lt;public fields&gt;},
/// answered by a JSON object with "error" (0 = ok) and the command's data.
/// </summary>
public class ProtocolFactoryBase
{
	public const string CmdKey = "Cmd";

	public ProtocolFactoryBase()
	{
	}

	public virtual string Encode(ProtocolMessage cmd)
	{
		Dictionary<string, object> body = new Dictionary<string, object>();
		body.Add(CmdKey, cmd.Type.ToString());
		AddFields(body, cmd);
		return Json.Serialize(body);
	}

	public virtual Dictionary<string, object> Decode(string text)
	{
		if (string.IsNullOrEmpty(text))
			return null;
		return Json.Deserialize(text) as Dictionary<string, object>;
	}

	static void AddFields(Dictionary<string, object> body, object obj)
	{
		foreach (FieldInfo field in obj.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
		{
			body[field.Name] = ToValue(field.GetValue(obj));
		}
	}

	// Strings, numbers, lists and dictionaries go as they are; other objects (ReceiptData) as their fields.
	static object ToValue(object value)
	{
		if (value == null || value is string || value is IList || value is IDictionary
			|| value.GetType().IsPrimitive || value is Enum || value is decimal)
			return value;
		Dictionary<string, object> dic = new Dictionary<string, object>();
		AddFields(dic, value);
		return dic;
	}
}
