// Stands in for the JSONObject store asset (not available here); System.Text.Json does the parsing.
using System.Collections.Generic;
using System.Text.Json;

public class JSONObject
{
	// An array's items, or an object's values in the order of keys.
	private List<JSONObject> list = new List<JSONObject>();
	private List<string> keys = new List<string>();
	private string text;
	public string str;

	// Text that is not JSON ("NG", "BAN") gives an object with Count 0.
	public JSONObject(string json)
	{
		text = json;
		try {
			using (JsonDocument doc = JsonDocument.Parse(json)) {
				Read(doc.RootElement);
			}
		} catch (System.Exception) {
		}
	}

	private JSONObject(JsonElement e)
	{
		Read(e);
	}

	private void Read(JsonElement e)
	{
		text = e.GetRawText();
		if (e.ValueKind == JsonValueKind.Array) {
			foreach (JsonElement item in e.EnumerateArray()) {
				list.Add(new JSONObject(item));
			}
		} else if (e.ValueKind == JsonValueKind.Object) {
			foreach (JsonProperty p in e.EnumerateObject()) {
				keys.Add(p.Name);
				list.Add(new JSONObject(p.Value));
			}
		} else if (e.ValueKind == JsonValueKind.String) {
			str = e.GetString();
		}
	}

	public int Count { get { return list.Count; } }

	// null outside 0..Count-1.
	public JSONObject this[int index] {
		get { return (index >= 0 && index < list.Count) ? list[index] : null; }
	}

	// null when the field is absent.
	public JSONObject GetField(string name)
	{
		int i = keys.IndexOf(name);
		return (i < 0) ? null : list[i];
	}

	public override string ToString()
	{
		return text;
	}
}
