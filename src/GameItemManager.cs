/*
 * Registers the Item schema and serves item wrappers and their icon sprites by id. Init loads the
 * gold, diamond and stamina icons once from Resources using those items' Icon paths and keeps
 * them, so those ids must exist in the Item data. Any other id loads its sprite from Resources on
 * every request.
 */
using UnityEngine;
using System.Collections.Generic;
using GameDataEditor;

public class GameItemManager {
	private static GameItemManager sSelf ;
    private Sprite GoldSprite;
    private Sprite DiamondSprite;
    private Sprite StaminaSprite;

    public static GameItemManager Instance
	{
		get
		{
			if(sSelf==null)
			{
				sSelf = new GameItemManager();
				sSelf.Init();
			}
			return sSelf;
		}
	}

	protected static string SchemaItem = "Item";

    public enum ItemType
    {
        None = 0,
        Coin,
        RawFood,
        Recipe,
        Food,
        GameTool,
        MagicTool,
        Count,
    }

    public Dictionary<int, GameDataManager.IDataWrapper> ItemDic;

    public const int PetPieceMinId = 1000;

    protected void Init()
	{
		GameDataManager.Instance.AddDataMap<GDEItemData,GameDataItem>(SchemaItem);
        ItemDic = GameDataManager.Instance.GetDataMap(SchemaItem);

        GoldSprite = Resources.Load<Sprite>(GetItem(UserItemManager.goldId).Icon);
        DiamondSprite = Resources.Load<Sprite>(GetItem(UserItemManager.diamondId).Icon);
        StaminaSprite = Resources.Load<Sprite>(GetItem(UserItemManager.staminaId).Icon);
    }

    public Sprite GetItemSprite(int id)
    {
        if (id == UserItemManager.goldId)
            return GoldSprite;
        if (id == UserItemManager.diamondId)
            return DiamondSprite;
        if (id == UserItemManager.staminaId)
            return StaminaSprite;
        return Resources.Load<Sprite>(GetItem(id).Icon);
    }

    /// <summary>
    /// An unknown id logs an error and returns null. IsFood and GetItemSprite read a field of the
    /// result, so they throw on such ids.
    /// </summary>
    public GameDataItem GetItem(int id)
    {
        if (ItemDic.ContainsKey(id))
            return ItemDic[id] as GameDataItem;
        Debug.LogError("error GetItem: " + id);
        return null;
    }

    public bool IsFood(int id)
    {
        var type = GetItem(id).Type;
        // Type is stored as an int and compared with the enum's ordinal, so Food matches 4.
        return (type == (int)ItemType.Food);
    }

    public bool CanUse(int id)
    {
        return true;
    }

    /// <summary>
    /// A food id is returned as its own recipe id; any other id gives -1.
    /// </summary>
    public int TryToGetFoodRecipe(int id)
    {
        if (IsFood(id))
            return id;
        return -1;
    }

}
