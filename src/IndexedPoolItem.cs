using UnityEngine;

/// <summary>
/// A pooled object that knows its place in its ObjectPool, so peers and handlers can name it by index.
/// </summary>
public class IndexedPoolItem : MonoBehaviour
{
	int poolIndex = -1;

	public int PoolIndex
	{
		get
		{
			return poolIndex;
		}
		set
		{
			poolIndex = value;
		}
	}
}
