// Stand-in for UnityEngine's Component and Behaviour (engine stand-in): forwarding to the GameObject, enabled.
using System;

namespace UnityEngine
{
	public partial class Component : Object
	{
		internal GameObject go;
		internal bool awoken, started, live;   // live: OnEnable delivered and not yet OnDisable

		// Called on a copy made by Instantiate after its fields were copied, before Awake (built-in components re-own state).
		internal virtual void OnInstantiated(Component source) { }

		public GameObject gameObject { get { return go; } }
		public Transform transform { get { return go.tr; } }
		/// <summary>
		/// Any string is accepted as a tag in this stub, unlike Unity, which throws for a tag not
		/// defined in the tag manager.
		/// </summary>
		public string tag { get { return go.tag; } set { go.tag = value; } }
		public bool CompareTag(string t) { return go.tag == t; }

		public Component GetComponent(Type t) { return go.GetComponent(t); }
		public T GetComponent<T>() { return go.GetComponent<T>(); }
		public Component GetComponent(string type) { return go.GetComponent(type); }
		public Component[] GetComponents(Type t) { return go.GetComponents(t); }
		public T[] GetComponents<T>() { return go.GetComponents<T>(); }
		public Component GetComponentInChildren(Type t) { return go.GetComponentInChildren(t); }
		public T GetComponentInChildren<T>() { return go.GetComponentInChildren<T>(); }
		public Component[] GetComponentsInChildren(Type t, bool includeInactive = false) { return go.GetComponentsInChildren(t, includeInactive); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) { return go.GetComponentsInChildren<T>(includeInactive); }
		public T[] GetComponentsInChildren<T>() { return go.GetComponentsInChildren<T>(false); }
		public Component GetComponentInParent(Type t) { return go.GetComponentInParent(t); }
		public T GetComponentInParent<T>() { return go.GetComponentInParent<T>(); }

		public void SendMessage(string methodName, SendMessageOptions options) { go.SendMessage(methodName, options); }
		public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) { go.SendMessage(methodName, value, options); }
		public void SendMessageUpwards(string methodName, SendMessageOptions options) { go.SendMessageUpwards(methodName, options); }
		public void SendMessageUpwards(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) { go.SendMessageUpwards(methodName, value, options); }
		public void BroadcastMessage(string methodName, SendMessageOptions options) { go.BroadcastMessage(methodName, options); }
		public void BroadcastMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) { go.BroadcastMessage(methodName, value, options); }
	}

	public class Behaviour : Component
	{
		bool m_enabled = true;
		public bool enabled
		{
			get { return m_enabled; }
			set { if (m_enabled == value) return; m_enabled = value; if (go != null) Engine.Sync(this); }
		}
		public bool isActiveAndEnabled { get { return m_enabled && go.activeInHierarchy; } }
	}
}
