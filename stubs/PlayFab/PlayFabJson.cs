// Stand-in for the game's backend (PlayFab client SDK): PlayFab.Json, JSON trees and their (de)serializer.
using System.Collections.Generic;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace PlayFab.Json
{
	public class JsonObject : Dictionary<string, object>
	{
		public override string ToString()
		{
			return PlayFabSimpleJson.SerializeObject(this);
		}
	}

	public class JsonArray : List<object>
	{
		public override string ToString()
		{
			return PlayFabSimpleJson.SerializeObject(this);
		}
	}

	// Objects become JsonObject, arrays JsonArray, whole numbers long, other numbers double.
	public static class PlayFabSimpleJson
	{
		private static readonly JsonSerializerOptions Options = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

		public static object DeserializeObject(string json)
		{
			// Malformed text throws System.Text.Json's JsonException here, whereas PlayFab's
			// SimpleJson throws a SerializationException.
			using (JsonDocument document = JsonDocument.Parse(json))
			{
				return Convert(document.RootElement);
			}
		}

		public static string SerializeObject(object value)
		{
			return JsonSerializer.Serialize(value, Options);
		}

		private static object Convert(JsonElement element)
		{
			switch (element.ValueKind)
			{
				case JsonValueKind.Object:
					JsonObject obj = new JsonObject();
					foreach (JsonProperty property in element.EnumerateObject())
					{
						obj[property.Name] = Convert(property.Value);
					}
					return obj;
				case JsonValueKind.Array:
					JsonArray array = new JsonArray();
					foreach (JsonElement item in element.EnumerateArray())
					{
						array.Add(Convert(item));
					}
					return array;
				case JsonValueKind.String:
					return element.GetString();
				case JsonValueKind.Number:
					long whole;
					if (element.TryGetInt64(out whole))
					{
						return whole;
					}
					return element.GetDouble();
				case JsonValueKind.True:
					return true;
				case JsonValueKind.False:
					return false;
				default:
					return null;
			}
		}
	}
}
