/*
 * Shows one food recipe's target item in a list entry and routes the item's help button to the
 * kitchen screen's recipe help. Set must run before help is pressed, because the help handler
 * reads Recipe.
 */
using UnityEngine;
using UnityEngine.UI;
using CitrusFramework;

public class UIRecipeItem : MonoBehaviourEx
{
    [SerializeField]
    private UIItem TargetItem;
    public Transform lockCondition;
    public Transform unlockCondition;

    [SerializeField]
    private GameObject LockedView;
    [SerializeField]
    private GameObject UnlockedView;

    public Image CostItem;

    public GameDataFoodRecipe Recipe;

    private void Awake()
    {
        TargetItem.SetSelfButton(OnButton);
        TargetItem.SetHelpBtn(OnHelpButton);
    }

    // Use this for initialization
    private void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
    }


    protected void OnButton()
    {
    }

    public void Set(GameDataFoodRecipe recipe)
    {
        Recipe = recipe;
        TargetItem.SetItem(recipe.Target.Id, false);
    }

    public void OnHelpButton(Transform t)
    {
        // The lookup uses the recipe's own Id, not the target item's Id that Set displays.
        GameDataItem item = GameItemManager.Instance.GetItem(Recipe.Id);

        GameKitchenMain.Instance.ShowRecipeHelp(transform, item.Desc);
    }
}
