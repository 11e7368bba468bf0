using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The pre-made objects under one parent: the T component of each child, in child order. Pooled
/// IndexedPoolItems get their index; with an owner, each child is told SetOwner(owner) if it listens.
/// </summary>
public class ObjectPool<T> where T : Component
{
	List<T> items = new List<T>();
	int nextIndex;

	public ObjectPool(Transform aPoolParent) : this(aPoolParent, null)
	{
	}

	public ObjectPool(Transform aPoolParent, PlayerController aOwner)
	{
		for (int i = 0; i < aPoolParent.childCount; i++)
		{
			T item = aPoolParent.GetChild(i).GetComponent<T>();
			if (item == null)
			{
				continue;
			}

			IndexedPoolItem indexedItem = item as IndexedPoolItem;
			if (indexedItem != null)
			{
				indexedItem.PoolIndex = items.Count;
			}

			if (aOwner != null)
			{
				// SendMessage skips inactive objects, and pool items wait inactive: call each SetOwner directly.
				foreach (MonoBehaviour receiver in item.GetComponents<MonoBehaviour>())
				{
					System.Reflection.MethodInfo setOwner = receiver.GetType().GetMethod("SetOwner", new System.Type[] { typeof(PlayerController) });
					if (setOwner != null) setOwner.Invoke(receiver, new object[] { aOwner });
				}
			}
			items.Add(item);
		}
	}

	public List<T> Items
	{
		get
		{
			return items;
		}
	}

	public T this[int index]
	{
		get
		{
			return items[index];
		}
	}

	/// <summary>
	/// Goes round the pool: the next object that is not in use (inactive); when all are in use, simply
	/// the next one.
	/// </summary>
	public T GetNextObject()
	{
		if (items.Count == 0)
		{
			return null;
		}

		for (int i = 0; i < items.Count; i++)
		{
			T item = items[(nextIndex + i) % items.Count];
			if (!item.gameObject.activeSelf)
			{
				nextIndex = (nextIndex + i + 1) % items.Count;
				return item;
			}
		}

		T next = items[nextIndex];
		nextIndex = (nextIndex + 1) % items.Count;
		return next;
	}
}
