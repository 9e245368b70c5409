// Stand-in for Unity 4's PlayerPrefs: ints, floats and strings by key, loaded from and saved to Host.PlayerPrefsPath
// as a JSON object (floats always written with a decimal point, so they come back as floats).
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
	public static class PlayerPrefs
	{
		static Dictionary<string, object> _data;

		static Dictionary<string, object> D { get { return _data ?? (_data = Load()); } }

		internal static void Reload() { _data = null; }

		static Dictionary<string, object> Load()
		{
			var d = new Dictionary<string, object>();
			string path = Host.PlayerPrefsPath;
			if (path == null || !File.Exists(path)) return d;
			using (JsonDocument doc = JsonDocument.Parse(File.ReadAllText(path)))
				foreach (JsonProperty p in doc.RootElement.EnumerateObject())
				{
					JsonElement v = p.Value;
					string raw = v.GetRawText();
					d[p.Name] = v.ValueKind == JsonValueKind.String ? v.GetString()
						: raw.IndexOfAny(new[] { '.', 'e', 'E' }) >= 0 ? (object)v.GetSingle() : v.GetInt32();
				}
			return d;
		}

		public static void SetInt(string key, int value) { D[key] = value; }
		public static void SetFloat(string key, float value) { D[key] = value; }
		public static void SetString(string key, string value) { D[key] = value; }
		public static int GetInt(string key, int defaultValue = 0) { return D.TryGetValue(key, out object v) && v is int i ? i : defaultValue; }
		public static float GetFloat(string key, float defaultValue = 0f) { return D.TryGetValue(key, out object v) && v is float f ? f : defaultValue; }
		public static string GetString(string key, string defaultValue = "") { return D.TryGetValue(key, out object v) && v is string s ? s : defaultValue; }
		public static bool HasKey(string key) { return D.ContainsKey(key); }
		public static void DeleteKey(string key) { D.Remove(key); }
		public static void DeleteAll() { D.Clear(); }

		public static void Save()
		{
			string path = Host.PlayerPrefsPath;
			if (path == null) return;
			Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(path)));
			using (var stream = new MemoryStream())
			{
				using (var w = new Utf8JsonWriter(stream, new JsonWriterOptions { Indented = true }))
				{
					w.WriteStartObject();
					foreach (KeyValuePair<string, object> kv in D)
					{
						w.WritePropertyName(kv.Key);
						if (kv.Value is string s) w.WriteStringValue(s);
						else if (kv.Value is int i) w.WriteNumberValue(i);
						else
						{
							string f = ((float)kv.Value).ToString("R", CultureInfo.InvariantCulture);
							w.WriteRawValue(f.IndexOfAny(new[] { '.', 'E' }) >= 0 ? f : f + ".0");
						}
					}
					w.WriteEndObject();
				}
				File.WriteAllBytes(path, stream.ToArray());
			}
		}
	}
}
