// Stand-in for UnityEngine's PlayerPrefs: kept in memory, persisted to Engine.PrefsFile (one "type<TAB>key<TAB>value" line each).
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace UnityEngine
{
	public static class PlayerPrefs
	{
		static Dictionary<string, object> data;
		static string file;
		static bool dirty;

		static Dictionary<string, object> Data
		{
			get
			{
				if (data != null && file == Engine.PrefsFile) return data;
				Flush();
				data = new Dictionary<string, object>();
				file = Engine.PrefsFile;
				if (file != null && File.Exists(file))
					foreach (string line in File.ReadAllLines(file))
					{
						string[] p = line.Split('\t');
						if (p.Length != 3) continue;
						string key = Unescape(p[1]), v = Unescape(p[2]);
						if (p[0] == "i") data[key] = int.Parse(v, CultureInfo.InvariantCulture);
						else if (p[0] == "f") data[key] = float.Parse(v, CultureInfo.InvariantCulture);
						else data[key] = v;
					}
				return data;
			}
		}

		static string Escape(string s) { return s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r"); }
		static string Unescape(string s)
		{
			var b = new StringBuilder();
			for (int i = 0; i < s.Length; i++)
			{
				if (s[i] != '\\' || i + 1 == s.Length) { b.Append(s[i]); continue; }
				char c = s[++i];
				b.Append(c == 't' ? '\t' : c == 'n' ? '\n' : c == 'r' ? '\r' : c);
			}
			return b.ToString();
		}

		static void Set(string key, object value) { Data[key] = value; dirty = true; }
		static T Get<T>(string key, T defaultValue) { object v; return Data.TryGetValue(key, out v) && v is T ? (T)v : defaultValue; }

		public static void SetInt(string key, int value) { Set(key, value); }
		public static void SetFloat(string key, float value) { Set(key, value); }
		public static void SetString(string key, string value) { Set(key, value ?? ""); }
		public static int GetInt(string key, int defaultValue = 0) { return Get(key, defaultValue); }
		public static float GetFloat(string key, float defaultValue = 0f) { return Get(key, defaultValue); }
		public static string GetString(string key, string defaultValue = "") { return Get(key, defaultValue); }
		public static bool HasKey(string key) { return Data.ContainsKey(key); }
		public static void DeleteKey(string key) { if (Data.Remove(key)) dirty = true; }
		public static void DeleteAll() { Data.Clear(); dirty = true; }
		public static void Save() { dirty = true; Flush(); }

		internal static void Flush()
		{
			if (!dirty || data == null || file == null) return;
			dirty = false;
			var b = new StringBuilder();
			foreach (var p in data)
			{
				string type = p.Value is int ? "i" : p.Value is float ? "f" : "s";
				string v = p.Value is float ? ((float)p.Value).ToString("R", CultureInfo.InvariantCulture) : System.Convert.ToString(p.Value, CultureInfo.InvariantCulture);
				b.Append(type).Append('\t').Append(Escape(p.Key)).Append('\t').Append(Escape(v)).Append('\n');
			}
			string dir = Path.GetDirectoryName(Path.GetFullPath(file));
			if (!Directory.Exists(dir)) Directory.CreateDirectory(dir);
			File.WriteAllText(file, b.ToString());
		}

		internal static void ResetCache() { Flush(); data = null; dirty = false; }
	}
}
