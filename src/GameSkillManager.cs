using UnityEngine;
using System.Collections.Generic;
using GameDataEditor;
using CitrusFramework;

/// <summary>
/// Lazily created singleton for the characters (pets, ids from 1) and their skills, and which
/// characters the player owns.
/// </summary>
public class GameSkillManager
{
	private static GameSkillManager sSelf;
	protected static string SchemaAlly = "CharacterAlly";
	protected static string SchemaSkill = "Skill";

	/// <summary>
	/// Item type of a character skin; the item's Value is the character id.
	/// </summary>
	private const int kSkinItemType = (int)GameItem.Type.MachineSkin;

	public Dictionary<int, GameDataManager.IDataWrapper> AllyDic;
	public Dictionary<int, GameDataManager.IDataWrapper> SkillDic;

	// character id -> id of its skin item
	private Dictionary<int, int> mSkinItems;

	public static GameSkillManager Instance
	{
		get
		{
			if (sSelf == null)
			{
				sSelf = new GameSkillManager();
				sSelf.Init();
			}
			return sSelf;
		}
	}

	protected void Init()
	{
		GameDataManager.Instance.AddDataMap<GDECharacterAllyData, GameDataCharacterAlly>(SchemaAlly);
		AllyDic = GameDataManager.Instance.GetDataMap(SchemaAlly);
		GameDataManager.Instance.AddDataMap<GDESkillData, GameDataSkill>(SchemaSkill);
		SkillDic = GameDataManager.Instance.GetDataMap(SchemaSkill);
	}

	/// <summary>
	/// Returns null for an unknown id.
	/// </summary>
	public GameDataCharacterAlly LoadAlly(int id)
	{
		if (AllyDic.ContainsKey(id))
			return AllyDic[id] as GameDataCharacterAlly;
		return null;
	}

	/// <summary>
	/// Logs and returns null for an unknown id.
	/// </summary>
	public GameDataSkill LoadSkill(int id)
	{
		if (SkillDic.ContainsKey(id))
			return SkillDic[id] as GameDataSkill;
		Debug.LogError("error LoadSkill: " + id);
		return null;
	}

	/// <summary>
	/// Number of characters; their ids run 1..count.
	/// </summary>
	public int GetPetCount()
	{
		return AllyDic.Count;
	}

	/// <summary>
	/// Id of the character's skin item, or -1 when the item table has none.
	/// </summary>
	public int GetSkinItemId(int allyId)
	{
		if (mSkinItems == null)
		{
			mSkinItems = new Dictionary<int, int>();
			foreach (var pair in GameItemManager.Instance.ItemDic)
			{
				GameDataItem item = pair.Value as GameDataItem;
				if (item != null && item.Type == kSkinItemType && !mSkinItems.ContainsKey(item.Value))
					mSkinItems.Add(item.Value, item.Id);
			}
		}
		int itemId;
		if (mSkinItems.TryGetValue(allyId, out itemId))
			return itemId;
		return -1;
	}

	/// <summary>
	/// Owned when the player holds the character's skin item or every one of its pieces. A
	/// character with neither a skin item nor pieces is a starting character, always owned.
	/// </summary>
	public bool AllyAvailable(int allyId)
	{
		GameDataCharacterAlly ally = LoadAlly(allyId);
		if (ally == null)
			return false;

		int skinItemId = GetSkinItemId(allyId);
		if (skinItemId >= 0 && UserItemManager.Instance.HasEnoughItem(skinItemId, 1))
			return true;

		if (ally.PieceId.Count > 0)
		{
			for (int i = 0; i < ally.PieceId.Count; i++)
			{
				if (!UserItemManager.Instance.HasEnoughItem(ally.PieceId[i], 1))
					return false;
			}
			return true;
		}
		return skinItemId < 0;
	}

	/// <summary>
	/// Gives the character's skin item (packs grant character 3) and marks the unlock to be
	/// shown. Nothing happens when the character is owned already.
	/// </summary>
	public void GrantSkinForChar(int allyId)
	{
		if (AllyAvailable(allyId))
			return;

		int skinItemId = GetSkinItemId(allyId);
		if (skinItemId < 0)
		{
			Debug.LogError("error GrantSkinForChar, no skin item: " + allyId);
			return;
		}
		UserItemManager.Instance.AddItem(skinItemId, 1);

		// 1 marks an unlock whose animation has not been shown yet (UISkinSelector).
		List<int> unlocks = UserStatusManager.Instance.GetUnlocks();
		if (allyId >= 1 && allyId <= unlocks.Count)
			UserStatusManager.Instance.SetUnlocks(allyId - 1, 1);
		UserStatusManager.Instance.SetHaveNewSkin(1);
		CitrusEventManager.instance.Raise(new SkinCollectEvent(allyId));
	}
}
