// Stand-in for PoolBoss (Core GameKit): prefabs kept by name; Spawn clones (or reuses a despawned clone), Despawn
// deactivates and keeps the clone. A PoolBoss object's poolItems are added when it wakes; hosts may also AddPrefab.
using System.Collections.Generic;
using UnityEngine;

public class PoolBoss : MonoBehaviour
{
	static readonly Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();
	static readonly Dictionary<string, List<Transform>> despawned = new Dictionary<string, List<Transform>>();
	static readonly Dictionary<Transform, string> spawned = new Dictionary<Transform, string>();

	public List<GameObject> poolItems = new List<GameObject>();

	void Awake()
	{
		foreach (GameObject prefab in poolItems)
			AddPrefab(prefab);
	}

	public static void AddPrefab(GameObject prefab)
	{
		prefabs[prefab.name] = prefab;
	}

	public static bool IsActive(GameObject go)
	{
		return go != null && go.activeInHierarchy;
	}

	// A clone of the named prefab, active, under parent at the given place; null when the name is unknown.
	public static Transform Spawn(string itemName, Vector3 position, Quaternion rotation, Transform parent = null)
	{
		GameObject prefab;
		if (!prefabs.TryGetValue(itemName, out prefab) || prefab == null)
		{
			Debug.LogError("PoolBoss: no prefab named " + itemName);
			return null;
		}
		List<Transform> free;
		if (!despawned.TryGetValue(itemName, out free))
			despawned[itemName] = free = new List<Transform>();
		free.RemoveAll(t => t == null);
		Transform item;
		if (free.Count > 0)
		{
			item = free[free.Count - 1];
			free.RemoveAt(free.Count - 1);
		}
		else
		{
			item = Instantiate(prefab).transform;
			item.name = itemName;
			spawned[item] = itemName;
		}
		item.SetParent(parent, false);
		item.position = position;
		item.rotation = rotation;
		item.gameObject.SetActive(true);
		return item;
	}

	public static void Despawn(Transform item)
	{
		string itemName;
		if (item == null || !spawned.TryGetValue(item, out itemName))
			return;
		item.gameObject.SetActive(false);
		if (!despawned[itemName].Contains(item))
			despawned[itemName].Add(item);
	}

	public static void DespawnAllPrefabs()
	{
		foreach (Transform item in new List<Transform>(spawned.Keys))
			Despawn(item);
	}
}
