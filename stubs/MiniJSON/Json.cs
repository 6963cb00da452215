// Stand-in for the MiniJSON library (Json.Deserialize/Serialize), handing on to System.Text.Json.
// Deserialize gives Dictionary<string,object>, List<object>, long, double, string, bool or null;
// invalid JSON gives null, as MiniJSON does.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace MiniJSON
{
	public static class Json
	{
		public static object Deserialize(string json)
		{
			if (json == null) return null;
			try {
				using (JsonDocument doc = JsonDocument.Parse(json)) {
					return Convert(doc.RootElement);
				}
			} catch (JsonException) {
				return null;
			}
		}

		static object Convert(JsonElement e)
		{
			switch (e.ValueKind) {
			case JsonValueKind.Object:
				var map = new Dictionary<string, object>();
				foreach (JsonProperty p in e.EnumerateObject()) map[p.Name] = Convert(p.Value);
				return map;
			case JsonValueKind.Array:
				var list = new List<object>();
				foreach (JsonElement item in e.EnumerateArray()) list.Add(Convert(item));
				return list;
			case JsonValueKind.String: return e.GetString();
			case JsonValueKind.Number:
				long l;
				if (e.TryGetInt64(out l)) return l;
				return e.GetDouble();
			case JsonValueKind.True: return true;
			case JsonValueKind.False: return false;
			default: return null;
			}
		}

		public static string Serialize(object obj)
		{
			var stream = new MemoryStream();
			var options = new JsonWriterOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
			using (var writer = new Utf8JsonWriter(stream, options)) {
				Write(writer, obj);
			}
			return Encoding.UTF8.GetString(stream.ToArray());
		}

		static void Write(Utf8JsonWriter w, object value)
		{
			if (value == null) { w.WriteNullValue(); return; }
			if (value is string) { w.WriteStringValue((string)value); return; }
			if (value is bool) { w.WriteBooleanValue((bool)value); return; }
			if (value is IDictionary) {
				IDictionary dict = (IDictionary)value;
				w.WriteStartObject();
				foreach (DictionaryEntry entry in dict) {
					w.WritePropertyName(entry.Key.ToString());
					Write(w, entry.Value);
				}
				w.WriteEndObject();
				return;
			}
			if (value is IList) {
				w.WriteStartArray();
				foreach (object item in (IList)value) Write(w, item);
				w.WriteEndArray();
				return;
			}
			if (value is char) { w.WriteStringValue(value.ToString()); return; }
			if (value is sbyte || value is byte || value is short || value is ushort || value is int || value is uint || value is long) {
				w.WriteNumberValue(System.Convert.ToInt64(value, CultureInfo.InvariantCulture)); return;
			}
			if (value is ulong) { w.WriteNumberValue((ulong)value); return; }
			if (value is decimal) { w.WriteNumberValue((decimal)value); return; }
			if (value is float || value is double) {
				double d = System.Convert.ToDouble(value, CultureInfo.InvariantCulture);
				// NaN and infinities are written as quoted strings here; MiniJSON writes them bare
				// with ToString("R").
				if (double.IsNaN(d) || double.IsInfinity(d)) w.WriteStringValue(d.ToString("R", CultureInfo.InvariantCulture));
				else if (value is float) w.WriteNumberValue((float)value);
				else w.WriteNumberValue(d);
				return;
			}
			w.WriteStringValue(value.ToString());
		}
	}
}
