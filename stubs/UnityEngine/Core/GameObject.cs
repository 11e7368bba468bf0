// Stand-in for UnityEngine's GameObject: name, tag, layer, activation, components, Find and SendMessage.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum SendMessageOptions { RequireReceiver = 0, DontRequireReceiver = 1 }

	public sealed partial class GameObject : Object
	{
		internal readonly List<Component> comps = new List<Component>();
		internal Transform tr;
		internal bool activeFlag = true, asset, keep;
		/// <summary>
		/// A plain field in this stub, so any string can be assigned; Unity's tag property throws
		/// for a tag not defined in the tag manager.
		/// </summary>
		public string tag = "Untagged";
		public int layer;

		public GameObject() : this("New Game Object") { }
		public GameObject(string name, params Type[] components)
		{
			m_name = name;
			tr = (Transform)Attach(typeof(Transform));
			Engine.objects.Add(this);
			foreach (Type t in components) AddComponent(t);
		}

		public Transform transform { get { return tr; } }
		public GameObject gameObject { get { return this; } }
		public bool activeSelf { get { return activeFlag; } }
		public bool activeInHierarchy { get { return activeFlag && !destroyed && ((object)tr.m_parent == null || tr.m_parent.go.activeInHierarchy); } }
		public bool active { get { return activeInHierarchy; } set { SetActive(value); } }

		public void SetActive(bool value)
		{
			if (activeFlag == value) return;
			bool was = activeInHierarchy;
			activeFlag = value;
			if (was != activeInHierarchy) Engine.Refresh(this);
		}

		public bool CompareTag(string t) { return tag == t; }

		internal Component Attach(Type t)
		{
			var c = (Component)Activator.CreateInstance(t, true);
			c.go = this;
			comps.Add(c);
			return c;
		}

		public Component AddComponent(Type t)
		{
			foreach (RequireComponent r in t.GetCustomAttributes(typeof(RequireComponent), true))
				foreach (Type need in new[] { r.m_Type0, r.m_Type1, r.m_Type2 })
					if (need != null && !need.IsAbstract && GetComponent(need) == null) AddComponent(need);
			Component c = Attach(t);
			Engine.Refresh(this);
			return c;
		}
		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

		public Component GetComponent(Type t)
		{
			foreach (Component c in comps) if (t.IsInstanceOfType(c) && !c.destroyed) return c;
			return null;
		}
		public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
		static T[] As<T>(Component[] a) { return a as T[] ?? Array.ConvertAll(a, c => (T)(object)c); }
		public Component GetComponent(string type)
		{
			foreach (Component c in comps) if ((c.GetType().Name == type || c.GetType().FullName == type) && !c.destroyed) return c;
			return null;
		}

		public Component[] GetComponents(Type t) { return Collect(t, false, false, false); }
		public T[] GetComponents<T>() { return As<T>(GetComponents(typeof(T))); }
		public Component GetComponentInChildren(Type t) { Component[] a = Collect(t, true, false, true); return a.Length > 0 ? a[0] : null; }
		public T GetComponentInChildren<T>() { return (T)(object)GetComponentInChildren(typeof(T)); }
		public Component[] GetComponentsInChildren(Type t, bool includeInactive = false) { return Collect(t, true, includeInactive, false); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) { return As<T>(GetComponentsInChildren(typeof(T), includeInactive)); }
		public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }

		public Component GetComponentInParent(Type t)
		{
			for (Transform p = tr; p != null; p = p.parent)
				if (p.go.activeInHierarchy) { Component c = p.go.GetComponent(t); if (c != null) return c; }
			return null;
		}
		public T GetComponentInParent<T>() { return (T)(object)GetComponentInParent(typeof(T)); }

		Component[] Collect(Type t, bool children, bool inactive, bool first)
		{
			var found = new List<Component>();
			var stack = new List<GameObject> { this };
			while (stack.Count > 0 && !(first && found.Count > 0))
			{
				GameObject g = stack[stack.Count - 1];
				stack.RemoveAt(stack.Count - 1);
				if (children && !inactive && !g.activeInHierarchy) continue;
				foreach (Component c in g.comps) if (t.IsInstanceOfType(c) && !c.destroyed) found.Add(c);
				if (children) for (int i = g.tr.children.Count - 1; i >= 0; i--) stack.Add(g.tr.children[i].go);
			}
			Array a = Array.CreateInstance(typeof(Component).IsAssignableFrom(t) ? t : typeof(Component), found.Count);
			for (int i = 0; i < found.Count; i++) a.SetValue(found[i], i);
			return (Component[])a;
		}

		public static GameObject Find(string name)
		{
			string[] path = name.Trim('/').Split('/');
			foreach (GameObject g in Engine.objects)
			{
				if (g.destroyed || g.m_name != path[0] || (name.StartsWith("/") && g.tr.parent != null)) continue;
				Transform t = path.Length == 1 ? g.tr : g.tr.Find(string.Join("/", path, 1, path.Length - 1));
				if (t != null && t.go.activeInHierarchy) return t.go;
			}
			return null;
		}

		public static GameObject FindWithTag(string tag) { return FindGameObjectWithTag(tag); }
		public static GameObject FindGameObjectWithTag(string tag)
		{
			// A tag that is not defined gives null in this stub, unlike Unity, which throws;
			// FindGameObjectsWithTag likewise gives an empty array instead of throwing.
			foreach (GameObject g in Engine.objects) if (!g.destroyed && g.tag == tag && g.activeInHierarchy) return g;
			return null;
		}
		public static GameObject[] FindGameObjectsWithTag(string tag)
		{
			return Engine.objects.FindAll(g => !g.destroyed && g.tag == tag && g.activeInHierarchy).ToArray();
		}

		public void SendMessage(string methodName, SendMessageOptions options) { Send(methodName, null, options, 0); }
		public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) { Send(methodName, value, options, 0); }
		public void SendMessageUpwards(string methodName, SendMessageOptions options) { Send(methodName, null, options, 1); }
		public void SendMessageUpwards(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) { Send(methodName, value, options, 1); }
		public void BroadcastMessage(string methodName, SendMessageOptions options) { Send(methodName, null, options, 2); }
		public void BroadcastMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) { Send(methodName, value, options, 2); }

		// direction: 0 this object, 1 this and its parents, 2 this and all children
		void Send(string method, object value, SendMessageOptions options, int direction)
		{
			var targets = new List<GameObject>();
			if (direction == 1) for (Transform p = tr; p != null; p = p.parent) targets.Add(p.go);
			else if (direction == 2) foreach (GameObject g in Engine.Subtree(this)) targets.Add(g);
			else targets.Add(this);
			bool received = false;
			foreach (GameObject g in targets)
			{
				if (g.asset || !g.activeInHierarchy) continue;
				foreach (Component c in g.comps.ToArray())
					if (c is MonoBehaviour && !c.destroyed && Engine.Deliver(c, method, value)) received = true;
			}
			if (!received && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + method + " has no receiver!");
		}
	}
}
