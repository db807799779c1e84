using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Makes objects from the Resources prefabs by name and keeps released ones to hand them out again.
/// A reused object keeps the state it was released with.
/// </summary>
public class PoolManager
{
	private static PoolManager _instance = new PoolManager();

	private Dictionary<string, List<GameObject>> _released = new Dictionary<string, List<GameObject>>();

	private Dictionary<GameObject, string> _inService = new Dictionary<GameObject, string>();

	public static PoolManager Instance
	{
		get
		{
			return _instance;
		}
	}

	/// <summary>
	/// Returns null when no prefab has that name.
	/// </summary>
	public GameObject Instantiate(string prefabName)
	{
		GameObject obj = null;
		List<GameObject> pool;
		if (_released.TryGetValue(prefabName, out pool))
		{
			// Objects destroyed meanwhile (they compare equal to null) are dropped.
			pool.RemoveAll(o => o == null);
			if (pool.Count > 0)
			{
				obj = pool[pool.Count - 1];
				pool.RemoveAt(pool.Count - 1);
				obj.SetActive(true);
			}
		}
		if (obj == null)
		{
			GameObject prefab = Resources.Load<GameObject>(prefabName);
			if (prefab == null)
			{
				return null;
			}
			obj = Object.Instantiate(prefab);
		}
		_inService[obj] = prefabName;
		foreach (PoolableMonoBehaviour poolable in obj.GetComponentsInChildren<PoolableMonoBehaviour>())
		{
			poolable.BeginService();
		}
		return obj;
	}

	public GameObject Instantiate(string prefabName, Vector3 position, Quaternion rotation)
	{
		GameObject obj = Instantiate(prefabName);
		if (obj != null)
		{
			obj.transform.position = position;
			obj.transform.rotation = rotation;
		}
		return obj;
	}

	/// <summary>
	/// Deactivates the object and keeps it for the next Instantiate of the same name.
	/// </summary>
	public void Release(GameObject obj)
	{
		string prefabName;
		if (obj == null || !_inService.TryGetValue(obj, out prefabName))
		{
			return;
		}
		_inService.Remove(obj);
		foreach (PoolableMonoBehaviour poolable in obj.GetComponentsInChildren<PoolableMonoBehaviour>())
		{
			poolable.EndService();
		}
		obj.SetActive(false);
		if (!_released.ContainsKey(prefabName))
		{
			_released[prefabName] = new List<GameObject>();
		}
		_released[prefabName].Add(obj);
	}
}
