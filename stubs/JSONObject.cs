// Stand-in for the JSONObject community script: parses with System.Text.Json.
using System.Text.Json;
using UnityEngine;

public class JSONObject
{
	public enum Type { NULL, STRING, NUMBER, OBJECT, ARRAY, BOOL }

	private JsonElement element;

	public Type type;

	/// <summary>
	/// Text that does not parse gives a NULL object and logs an error.
	/// </summary>
	public JSONObject(string json)
	{
		try
		{
			using (JsonDocument doc = JsonDocument.Parse(json))
			{
				SetElement(doc.RootElement.Clone());
			}
		}
		catch (JsonException e)
		{
			Debug.LogError("JSONObject: cannot parse " + json + ": " + e.Message);
			SetElement(default(JsonElement));
		}
	}

	private JSONObject(JsonElement value)
	{
		SetElement(value);
	}

	private void SetElement(JsonElement value)
	{
		element = value;
		switch (value.ValueKind)
		{
			case JsonValueKind.String: type = Type.STRING; break;
			case JsonValueKind.Number: type = Type.NUMBER; break;
			case JsonValueKind.Object: type = Type.OBJECT; break;
			case JsonValueKind.Array: type = Type.ARRAY; break;
			case JsonValueKind.True:
			case JsonValueKind.False: type = Type.BOOL; break;
			default: type = Type.NULL; break;
		}
	}

	/// <summary>
	/// The value under key, or null when this is not an object or has no such key.
	/// </summary>
	public JSONObject this[string key]
	{
		get
		{
			JsonElement value;
			if (type == Type.OBJECT && element.TryGetProperty(key, out value))
				return new JSONObject(value);
			return null;
		}
	}

	/// <summary>
	/// The array element at index, or null when this is not an array or index is out of range.
	/// </summary>
	public JSONObject this[int index]
	{
		get
		{
			if (type == Type.ARRAY && index >= 0 && index < element.GetArrayLength())
				return new JSONObject(element[index]);
			return null;
		}
	}

	/// <summary>
	/// Array length or object property count; 0 for any other value.
	/// </summary>
	public int Count
	{
		get
		{
			if (type == Type.ARRAY)
				return element.GetArrayLength();
			if (type == Type.OBJECT)
			{
				int count = 0;
				foreach (JsonProperty property in element.EnumerateObject())
					count++;
				return count;
			}
			return 0;
		}
	}

	/// <summary>
	/// The value's JSON text as written: strings keep their quotes, null gives null.
	/// </summary>
	public override string ToString()
	{
		if (type == Type.NULL)
			return "null";
		return element.GetRawText();
	}
}
