/*
 * Builds one grid entry per item in GameFoodManager's recipe dictionary when the panel wakes, then
 * shows one of two groups of entries by turning entries on or off according to recipe id. Show
 * opens the panel on the recipe group. Each tab method also returns the other tab's button to its
 * normal sprite. Update rewrites the love counter every frame, so it follows changes made
 * anywhere. AddMagic and AddLove each grant 30 of their resource.
 */
using UnityEngine;
using System.Collections.Generic;
using CitrusFramework;
using static GameDataManager;

using UnityEngine.UI;

public class UIRecipeList : MonoBehaviourEx
{
    [SerializeField] GridLayoutGroup Grid;
    [SerializeField] UIRecipeItem UIItem;

    public enum RecipeItemType
    {
        None = -1,
        Recipe,
        Gem,
    }

    public UIKitchen Kitchen;

    public Transform magicText;
    public Transform loveText;
    public UIButtonImagesSwap menuBtn;
    public UIButtonImagesSwap materialBtn;

    private void Awake()
    {

        foreach (KeyValuePair<int, IDataWrapper> kvp in GameFoodManager.Instance.RecipeDic)
        {
            UIRecipeItem foodItem = GameObject.Instantiate(UIItem);
            foodItem.Set(kvp.Value as GameDataFoodRecipe);
            // Passing false keeps the prefab's local layout values, so the grid places the entry
            // instead of it keeping a world position.
            foodItem.transform.SetParent(Grid.transform, false);
        }
    }

    void Update()
    {
        UIUtility.SetText(loveText, UserItemManager.Instance.GetCount(UserItemManager.loveId).ToString());
    }

    public void Show(UserKitchen kitchen = null)
    {
        gameObject.SetActive(true);

        ShowRecipeList();
    }

    public void ShowItemType(RecipeItemType type)
    {
        for (int i = 0; i < Grid.transform.childCount; i++)
        {
            UIRecipeItem recipeItem = Grid.transform.GetChild(i).GetComponent<UIRecipeItem>();
            bool bShow = false;

            // Ids below 400 count as recipes and ids above 600 as gems; for example 350 shows only
            // under Recipe, 650 only under Gem, and 500 under neither. None, or any other value,
            // leaves bShow false and hides every entry.
            switch (type)
            {
                case RecipeItemType.Recipe:
                    bShow = (recipeItem.Recipe.Id < 400);
                    break;
                case RecipeItemType.Gem:
                    bShow = (recipeItem.Recipe.Id > 600);
                    break;

            }
            recipeItem.gameObject.SetActive(bShow);
        }
    }

    public void ShowRecipeList()
    {
        ShowItemType(RecipeItemType.Recipe);
        materialBtn.ShowNormalSprite();
    }
    public void ShowGemList()
    {
        ShowItemType(RecipeItemType.Gem);
        menuBtn.ShowNormalSprite();
    }

    public void Close()
    {
        gameObject.SetActive(false);
    }

    public void AddMagic()
    {
        UserItemManager.Instance.TryToAddMagic(30);
    }

    public void AddLove()
    {
        UserItemManager.Instance.AddItem(UserItemManager.loveId, 30);
    }
}
