// Stand-in for UnityEngine's Resources and TextAsset: text files under Engine.ResourcesDir, blank placeholders otherwise.
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;
using System.Text;

namespace UnityEngine
{
	public class TextAsset : Object
	{
		internal byte[] data;
		public string text { get { return Encoding.UTF8.GetString(data); } }
		public byte[] bytes { get { return data; } }
	}

	public class AsyncOperation : YieldInstruction
	{
		public bool isDone { get { return true; } }
		public float progress { get { return 1f; } }
	}

	public static class Resources
	{
		internal static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();
		static readonly string[] textExtensions = { ".txt", ".bytes", ".json", ".xml", ".csv", ".html", ".htm", ".yaml" };

		public static Object Load(string path) { return Load(path, typeof(Object)); }
		public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }

		public static Object Load(string path, Type type)
		{
			string key = type.FullName + ":" + path;
			Object o;
			if (cache.TryGetValue(key, out o) && o != null) return o;
			string name = Path.GetFileName(path);
			if (type.IsAssignableFrom(typeof(TextAsset)))
				foreach (string ext in textExtensions)
				{
					string file = Path.Combine(Engine.ResourcesDir ?? "", path + ext);
					if (File.Exists(file)) o = new TextAsset { m_name = name, data = File.ReadAllBytes(file) };
					if (o != null) break;
				}
			if (o == null && type == typeof(Object) && File.Exists(Path.Combine(Engine.ResourcesDir ?? "", path + ".mat")))
				o = Placeholder(typeof(Material), name); // an untyped load of missing art: its blank placeholder file names the type
			// A missing asset of a concrete type comes back as a blank placeholder here, whereas
			// Unity's Resources.Load returns null when nothing exists at the path.
			if (o == null && type != typeof(Object) && type != typeof(TextAsset)) o = Placeholder(type, name);
			if (o != null) cache[key] = o;
			return o;
		}

		// A blank asset of the asked type (missing art), named after the file.
		static Object Placeholder(Type type, string name)
		{
			if (type == typeof(GameObject)) return Engine.CreatePrefab(name);
			if (typeof(Component).IsAssignableFrom(type)) return Engine.CreatePrefab(name).AddComponent(type);
			if (type.IsAbstract)
				foreach (Type t in type.Assembly.GetTypes())
					if (!t.IsAbstract && type.IsAssignableFrom(t)) { type = t; break; }
			Object o;
			try { o = (Object)Activator.CreateInstance(type, true); }
			catch (Exception) { o = (Object)RuntimeHelpers.GetUninitializedObject(type); }
			o.m_name = name;
			return o;
		}

		/// <summary>
		/// Unloads nothing and returns an already finished operation; Unity frees assets that are
		/// no longer referenced.
		/// </summary>
		public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation(); }
	}
}
