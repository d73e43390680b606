// Stand-in for MiniJSON (MiniJSON.Json): a working replacement that hands on to System.Text.Json.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace MiniJSON
{
	public static class Json
	{
		// Objects become Dictionary<string,object>, arrays List<object>, whole numbers int (long past
		// its range), other numbers float, the types JSON.JsonParse reads; text that is not JSON gives null.
		public static object Deserialize(string json)
		{
			if (json == null) return null;
			try {
				using (JsonDocument doc = JsonDocument.Parse(json)) return ToObject(doc.RootElement);
			} catch (JsonException) {
				return null;
			}
		}

		static object ToObject(JsonElement e)
		{
			switch (e.ValueKind) {
			case JsonValueKind.Object:
				Dictionary<string, object> dict = new Dictionary<string, object>();
				foreach (JsonProperty p in e.EnumerateObject()) dict[p.Name] = ToObject(p.Value);
				return dict;
			case JsonValueKind.Array:
				List<object> list = new List<object>();
				foreach (JsonElement item in e.EnumerateArray()) list.Add(ToObject(item));
				return list;
			case JsonValueKind.String: return e.GetString();
			case JsonValueKind.Number:
				int i;
				// MiniJSON gives whole numbers as long and other numbers as double; this stub
				// gives int where the value fits, long beyond that, and float otherwise.
				if (e.TryGetInt32(out i)) return i;
				long l;
				if (e.TryGetInt64(out l)) return l;
				return e.GetSingle();
			case JsonValueKind.True: return true;
			case JsonValueKind.False: return false;
			default: return null;
			}
		}

		// Dictionaries (keys as text) and lists nest; numbers stay numbers; anything else is written as its text.
		public static string Serialize(object obj)
		{
			using (MemoryStream stream = new MemoryStream()) {
				using (Utf8JsonWriter writer = new Utf8JsonWriter(stream, new JsonWriterOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping }))
					Write(writer, obj);
				return System.Text.Encoding.UTF8.GetString(stream.ToArray());
			}
		}

		static void Write(Utf8JsonWriter writer, object value)
		{
			IDictionary dict = value as IDictionary;
			IList list = value as IList;
			if (value == null) writer.WriteNullValue();
			else if (value is string || value is char) writer.WriteStringValue(value.ToString());
			else if (value is bool) writer.WriteBooleanValue((bool)value);
			else if (dict != null) {
				writer.WriteStartObject();
				foreach (DictionaryEntry entry in dict) {
					writer.WritePropertyName(entry.Key.ToString());
					Write(writer, entry.Value);
				}
				writer.WriteEndObject();
			} else if (list != null) {
				writer.WriteStartArray();
				foreach (object item in list) Write(writer, item);
				writer.WriteEndArray();
			} else if (value is float) writer.WriteNumberValue((float)value);
			else if (value is double || value is decimal) writer.WriteNumberValue(Convert.ToDouble(value));
			else if (value is ulong) writer.WriteNumberValue((ulong)value);
			else if (value is int || value is uint || value is long || value is short || value is ushort || value is byte || value is sbyte)
				writer.WriteNumberValue(Convert.ToInt64(value));
			else writer.WriteStringValue(value.ToString());
		}
	}
}
