/*
 * Links food recipes to the player's inventory in UserItemManager. CanCook checks the count of the
 * recipe's source item, StartCooking removes that amount, and OnReceiveFood adds the cooked
 * results. TryCooking runs the check before the removal and reports whether cooking began.
 */
using UnityEngine;
using System.Collections.Generic;
using GameDataEditor;

public class GameFoodManager
{
    private static GameFoodManager sSelf;
    public Dictionary<int, GameDataManager.IDataWrapper> RecipeDic;
    private string SchemaRecipe = "FoodRecipe";

    public static GameFoodManager Instance
    {
        get
        {
            if (sSelf == null)
            {
                sSelf = new GameFoodManager();
                sSelf.Init();
            }
            return sSelf;
        }
    }

    private void Init()
    {
        GameDataManager.Instance.AddDataMap<GDEFoodRecipeData, GameDataFoodRecipe>(SchemaRecipe);
        RecipeDic = GameDataManager.Instance.GetDataMap(SchemaRecipe);
    }

    public GameDataFoodRecipe GetRecipe(int id)
    {
        return RecipeDic[id] as GameDataFoodRecipe;
    }

    /// <summary>
    /// Foods are ordinary items, so this reads GameItemManager rather than a food schema.
    /// </summary>
    public GameDataItem GetFood(int id)
    {
        return GameItemManager.Instance.GetItem(id);
    }

    public bool CanCook(GameDataFoodRecipe recipe)
    {
        return UserItemManager.Instance.HasEnoughItem(recipe.Source.Id, recipe.Source.Count);
    }

    public void StartCooking(GameDataFoodRecipe recipe)
    {
		// If the removal fails, only a popup is shown; the caller is not told.
		if (!UserItemManager.Instance.TryRemoveItem(recipe.Source.Id, recipe.Source.Count))
			UIPopupPanel.Show("Havn't enough MagicValue!");
    }

    /// <summary>
    /// Keys are item ids and values are the counts to add.
    /// </summary>
    public void OnReceiveFood(Dictionary<int, int> foods)
    {
        foreach (var item in foods)
        {
            UserItemManager.Instance.AddItem(item.Key, item.Value);
        }
    }

    public bool TryCooking(GameDataFoodRecipe recipe)
    {
        if (CanCook(recipe))
        {
            StartCooking(recipe);
            return true;
        }
        return false;
    }
}
