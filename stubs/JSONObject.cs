// Stand-in for the JSONObject plug-in, over System.Text.Json.
using System.Linq;
using System.Text.Json;

public class JSONObject {
	readonly JsonElement element;

	public JSONObject (string text) : this (JsonDocument.Parse (text).RootElement) { }

	JSONObject (JsonElement element) { this.element = element; }

	public JSONObject this[string key] {
		get {
			JsonElement value;
			return element.ValueKind == JsonValueKind.Object && element.TryGetProperty (key, out value) ? new JSONObject (value) : null;
		}
	}

	public JSONObject this[int index] { get { return new JSONObject (element[index]); } }

	public float n { get { return element.ValueKind == JsonValueKind.Number ? element.GetSingle () : 0; } }

	public string str { get { return element.ValueKind == JsonValueKind.String ? element.GetString () : null; } }

	public int Count {
		get {
			return element.ValueKind == JsonValueKind.Array ? element.GetArrayLength ()
				: element.ValueKind == JsonValueKind.Object ? element.EnumerateObject ().Count () : 0;
		}
	}
}
