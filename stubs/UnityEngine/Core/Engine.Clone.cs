// Stand-in for Unity's Instantiate: copies a GameObject hierarchy and its components' fields (engine stand-in).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	public static partial class Engine
	{
		const BindingFlags InstanceFields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

		internal static Object Clone(Object original, bool placed, Vector3 position, Quaternion rotation)
		{
			if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject src = original as GameObject ?? (original is Component ? ((Component)original).go : null);
			if (src == null) { Object o = original.CloneShallow(); o.m_name = original.m_name + "(Clone)"; return o; }

			var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			GameObject copy = CopyTree(src, null, map);
			copy.m_name = src.m_name + "(Clone)";
			copy.tr.localPosition = placed ? position : src.tr.position;
			copy.tr.localRotation = placed ? rotation : src.tr.rotation;
			foreach (var pair in new List<KeyValuePair<object, object>>(map))
				if (pair.Key is Component && !(pair.Key is Transform)) CopyFields(pair.Key, pair.Value, pair.Key.GetType(), map);
			foreach (var pair in new List<KeyValuePair<object, object>>(map))
				if (pair.Key is Component && !(pair.Key is Transform)) ((Component)pair.Value).OnInstantiated((Component)pair.Key);
			Refresh(copy);
			return original is GameObject ? copy : (Object)map[original];
		}

		static GameObject CopyTree(GameObject src, Transform parent, Dictionary<object, object> map)
		{
			var g = new GameObject(src.m_name) { tag = src.tag, layer = src.layer, activeFlag = src.activeFlag };
			map[src] = g;
			map[src.tr] = g.tr;
			g.tr.localPosition = src.tr.localPosition;
			g.tr.localRotation = src.tr.localRotation;
			g.tr.localScale = src.tr.localScale;
			if (parent != null) { g.tr.m_parent = parent; parent.children.Add(g.tr); }
			foreach (Component c in src.comps)
				if (!(c is Transform) && !c.destroyed) map[c] = g.Attach(c.GetType());
			foreach (Transform child in src.tr.children) CopyTree(child.go, g.tr, map);
			return g;
		}

		// Every instance field from the class down to (not including) Component; engine bookkeeping stays fresh.
		static void CopyFields(object from, object to, Type type, Dictionary<object, object> map)
		{
			// Copies every instance field, private and unmarked ones too, while Unity's
			// Instantiate copies only serialized fields and leaves the others at their initial
			// values.
			for (Type t = type; t != null && t != typeof(Component) && t != typeof(Object) && t != typeof(object); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(InstanceFields))
					if (!typeof(Delegate).IsAssignableFrom(f.FieldType))
						f.SetValue(to, Remap(f.GetValue(from), map));
		}

		static object Remap(object v, Dictionary<object, object> map)
		{
			if (v == null || v is string) return v;
			Type t = v.GetType();
			if (v is Object) { object m; return map.TryGetValue(v, out m) ? m : v; }
			if (t.IsValueType) return v;
			var a = v as Array;
			if (a != null)
			{
				var r = (Array)a.Clone();
				if (a.Rank == 1 && !t.GetElementType().IsValueType)
					for (int i = 0; i < a.Length; i++) r.SetValue(Remap(a.GetValue(i), map), i);
				return r;
			}
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				var list = (IList)Activator.CreateInstance(t);
				foreach (object e in (IList)v) list.Add(Remap(e, map));
				return list;
			}
			if (t.IsDefined(typeof(SerializableAttribute), false) && !t.FullName.StartsWith("System.") && !(v is Delegate))
			{
				object m;
				if (map.TryGetValue(v, out m)) return m;
				object copy = RuntimeHelpers.GetUninitializedObject(t);
				map[v] = copy;
				CopyFields(v, copy, t, map);
				return copy;
			}
			return v;
		}
	}
}
