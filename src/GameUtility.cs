using System.Collections.Generic;
using UnityEngine;
using CitrusFramework;

/// <summary>
/// Small helpers shared by the game: weighted draws, pooled effects and number formats.
/// </summary>
public static class GameUtility
{
	public static bool isLowMemory = false;

	public static float GetFontScaleFactor()
	{
		return 1f;
	}

	public static bool NeedUsingDefaultFont()
	{
		return false;
	}

	/// <summary>
	/// Index drawn with the weights given; -1 when no weight is above zero.
	/// </summary>
	public static int GetRandomIndexFromList(List<int> weights)
	{
		int total = 0;
		foreach (int w in weights)
			total += Mathf.Max(w, 0);
		if (total <= 0)
			return -1;
		int roll = Random.Range(0, total);
		for (int i = 0; i < weights.Count; ++i)
		{
			roll -= Mathf.Max(weights[i], 0);
			if (roll < 0)
				return i;
		}
		return weights.Count - 1;
	}

	public static T RandomFromList<T>(List<T> items, List<int> weights)
	{
		int index = GetRandomIndexFromList(weights);
		return index < 0 ? default(T) : items[index];
	}

	/// <summary>
	/// Spawns a pooled effect; it is despawned after life seconds, or kept by the caller when life
	/// is negative.
	/// </summary>
	public static GameObject PlayPooledAuto(string effName, Transform parent, Vector3 pos, Vector3 scale, Quaternion rot, Callback onDespawn = null, float life = 1f)
	{
		Transform eff = PoolManager.Spawn(effName, pos, rot);
		if (eff == null)
			return null;
		eff.SetParent(parent, true);
		eff.position = pos;
		eff.localScale = scale;
		if (life >= 0f)
		{
			UnityTimer.Start(Singleton<UnityTimer>.Instance, life, () =>
			{
				PoolManager.Despawn(eff);
				if (onDespawn != null)
					onDespawn();
			});
		}
		return eff.gameObject;
	}

	/// <summary>
	/// "US$1.99" style prices keep only the currency sign and the number.
	/// </summary>
	public static string ShortenPriceString(string price)
	{
		if (string.IsNullOrEmpty(price))
			return price;
		int start = 0;
		while (start < price.Length - 1 && char.IsLetter(price[start]))
			++start;
		return price.Substring(start);
	}

	public static string TransformToShorterForm(int num)
	{
		if (num >= 1000000)
			return (num / 1000000) + "M";
		if (num >= 10000)
			return (num / 1000) + "K";
		return num.ToString();
	}
}
