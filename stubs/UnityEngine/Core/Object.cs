// Stand-in for UnityEngine's Object: identity, destroyed-equals-null, Destroy, Instantiate, FindObjectOfType.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Object
	{
		static int nextId;
		int id = ++nextId;
		internal string m_name = "";
		internal bool destroyed, dying;

		public string name
		{
			get { Component c = this as Component; return c != null && c.go != null ? c.go.m_name : m_name; }
			set { Component c = this as Component; if (c != null && c.go != null) c.go.m_name = value; else m_name = value; }
		}

		public int GetInstanceID() { return id; }

		public override string ToString() { return destroyed ? "null" : name + " (" + GetType().FullName + ")"; }

		static bool IsNull(Object o) { return (object)o == null || o.destroyed; }
		public static bool operator ==(Object a, Object b)
		{
			bool an = IsNull(a), bn = IsNull(b);
			return an || bn ? an && bn : ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public static implicit operator bool(Object o) { return !IsNull(o); }

		public static void Destroy(Object obj) { Destroy(obj, 0f); }
		public static void Destroy(Object obj, float t) { if (!IsNull(obj)) Engine.QueueDestroy(obj, t); }
		public static void DestroyImmediate(Object obj) { if (!IsNull(obj)) Engine.DestroyNow(obj); }
		public static void DestroyObject(Object obj, float t = 0f) { Destroy(obj, t); }

		public static void DontDestroyOnLoad(Object target)
		{
			GameObject g = target as GameObject ?? (target is Component ? ((Component)target).gameObject : null);
			if (g != null) g.transform.root.gameObject.keep = true;
		}

		public static Object Instantiate(Object original) { return Engine.Clone(original, false, Vector3.zero, Quaternion.identity); }
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) { return Engine.Clone(original, true, position, rotation); }
		public static T Instantiate<T>(T original) where T : Object { return (T)Engine.Clone(original, false, Vector3.zero, Quaternion.identity); }

		internal Object CloneShallow()
		{
			Object o = (Object)MemberwiseClone();
			o.id = ++nextId;
			o.destroyed = o.dying = false;
			return o;
		}

		public static Object FindObjectOfType(Type type) { Object[] all = Find(type, true); return all.Length > 0 ? all[0] : null; }
		public static Object[] FindObjectsOfType(Type type) { return Find(type, false); }
		public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }
		public static T[] FindObjectsOfType<T>() where T : Object { return (T[])FindObjectsOfType(typeof(T)); }

		static Object[] Find(Type type, bool first)
		{
			var found = new List<Object>();
			foreach (GameObject g in Engine.objects)
			{
				if (g.destroyed || !g.activeInHierarchy) continue;
				if (type.IsInstanceOfType(g)) found.Add(g);
				else foreach (Component c in g.comps) if (type.IsInstanceOfType(c) && !c.destroyed) found.Add(c);
				if (first && found.Count > 0) break;
			}
			Array a = Array.CreateInstance(typeof(Object).IsAssignableFrom(type) ? type : typeof(Object), found.Count);
			for (int i = 0; i < found.Count; i++) a.SetValue(found[i], i);
			return (Object[])a;
		}
	}
}
