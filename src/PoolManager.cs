using UnityEngine;

/// <summary>
/// Pooled objects by name, over PoolBoss. Each pool prefab carries a PoolBoss with its items.
/// </summary>
public static class PoolManager
{
	public static void Init(GameObject poolPrefab)
	{
		if (poolPrefab == null)
			return;
		GameObject pool = Object.Instantiate(poolPrefab);
		Object.DontDestroyOnLoad(pool);
	}

	public static Transform Spawn(string name, Vector3 pos, Quaternion rot)
	{
		return PoolBoss.Spawn(name, pos, rot);
	}

	public static void Despawn(Transform t)
	{
		PoolBoss.Despawn(t);
	}

	public static void DespawnAll()
	{
		PoolBoss.DespawnAllPrefabs();
	}
}
