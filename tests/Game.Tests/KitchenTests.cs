/*
 * Builds the kitchen scene in code and tests the recipe book and cooking against the game data.
 * KitchenScene.Build creates the GameKitchenMain root inactive, wires the help panel, a recipe
 * tile prefab whose target cell comes from Cell, and the recipe list with its grid and two
 * image-swapping tabs, then activates the root. The first test shows the list and checks the tiles
 * each tab leaves visible. The second checks that TryCooking fails while the source item is short
 * and, once enough is added, succeeds and takes the recipe's count.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static SceneObjects;

// The kitchen's recipe book and cooking.
public class KitchenTests
{
	// The kitchen scene: GameKitchenMain, its recipe list with the two tabs, and the tile prefab.
	class KitchenScene
	{
		public GameKitchenMain Main;
		public UIRecipeList List;
		public Transform Grid;
		public Button MenuTab, MaterialTab;
		public Image MenuImage, MaterialImage;

		public static KitchenScene Build()
		{
			var s = new KitchenScene();
			var root = new GameObject("GameKitchenMain");
			// Kept inactive until every field is set, so the components' Awake and OnEnable run
			// only after their references exist at the activation below.
			root.SetActive(false);
			s.Main = root.AddComponent<GameKitchenMain>();
			GameObject help = Child(root, "RecipeHelp");
			Child(help, "Text").AddComponent<Text>();
			// The help panel starts hidden.
			help.SetActive(false);
			s.Main.recipeHelp = help.transform;
			s.Main.KitchenView = Child(root, "KitchenView");

			GameObject prefab = Host.CreatePrefab("RecipeItem");
			UIRecipeItem tile = prefab.AddComponent<UIRecipeItem>();
			UIItem target = Cell<UIItem>(prefab, "Target");
			Host.SetField(target, "helpBtn", Child(target.gameObject, "Help").AddComponent<Button>());
			Host.SetField(tile, "TargetItem", target);

			GameObject list = Child(root, "RecipeList");
			s.List = list.AddComponent<UIRecipeList>();
			s.Grid = Child(list, "Grid").AddComponent<GridLayoutGroup>().transform;
			Host.SetField(s.List, "Grid", s.Grid.GetComponent<GridLayoutGroup>());
			Host.SetField(s.List, "UIItem", tile);
			s.List.loveText = Child(list, "Love").AddComponent<Text>().transform;
			s.List.magicText = Child(list, "Magic").AddComponent<Text>().transform;
			// Tab returns the swap component and hands out the button and image so tests can click
			// the tab and read its sprite.
			s.List.menuBtn = Tab(list, "MenuTab", out s.MenuTab, out s.MenuImage);
			s.List.materialBtn = Tab(list, "MaterialTab", out s.MaterialTab, out s.MaterialImage);
			// The tabs' clicks as the scene wires them.
			s.MenuTab.onClick.AddListener(s.List.ShowRecipeList);
			s.MaterialTab.onClick.AddListener(s.List.ShowGemList);
			s.Main.RecipeListUI = s.List;

			root.SetActive(true);
			return s;
		}

		static UIButtonImagesSwap Tab(GameObject parent, string name, out Button btn, out Image img)
		{
			GameObject go = Child(parent, name);
			// Inactive while the swap's private fields are set, for the same wake-up order as the
			// root.
			go.SetActive(false);
			btn = go.AddComponent<Button>();
			img = go.AddComponent<Image>();
			UIButtonImagesSwap swap = go.AddComponent<UIButtonImagesSwap>();
			Host.SetField(swap, "image", img);
			Host.SetField(swap, "normalSprite", Resources.Load<Sprite>("UI/Tab/normal"));
			Host.SetField(swap, "selectedSprite", Resources.Load<Sprite>("UI/Tab/selected"));
			go.SetActive(true);
			return swap;
		}
	}

	/// <summary>
	/// A UIObject cell (icon, top and bottom captions, its own button) under the parent.
	/// </summary>
	internal static T Cell<T>(GameObject parent, string name) where T : UIObject
	{
		GameObject go = Child(parent, name);
		// The object's own active state is restored at the end, so an inactive cell stays
		// inactive.
		bool active = go.activeSelf;
		go.SetActive(false);
		go.AddComponent<Button>();
		T cell = go.AddComponent<T>();
		cell.Img = go.AddComponent<Image>();
		GameObject top = Child(go, "Top");
		top.AddComponent<Text>();
		cell.TopInfo = top.transform;
		GameObject bottom = Child(go, "Bottom");
		bottom.AddComponent<Text>();
		cell.BottomInfo = bottom.transform;
		go.SetActive(active);
		return cell;
	}

	[Fact]
	public void RecipeBookHasATilePerRecipeAndTheGemTabShowsOnlyGems()
	{
		TestGame.NewDevice();
		KitchenScene scene = KitchenScene.Build();
		scene.List.Show();

		Assert.Equal(GameFoodManager.Instance.RecipeDic.Count, scene.Grid.childCount);
		for (int i = 0; i < scene.Grid.childCount; i++)
		{
			UIRecipeItem tile = scene.Grid.GetChild(i).GetComponent<UIRecipeItem>();
			Assert.Equal(tile.Recipe.Target.Id, tile.GetComponentInChildren<UIItem>(true).Id);
			// With the menu view shown first, only recipes with an id below 400 have an active
			// tile.
			Assert.Equal(tile.Recipe.Id < 400, tile.gameObject.activeSelf);
		}

		scene.MaterialTab.onClick.Invoke();
		int shown = 0;
		for (int i = 0; i < scene.Grid.childCount; i++)
		{
			UIRecipeItem tile = scene.Grid.GetChild(i).GetComponent<UIRecipeItem>();
			// The gem tab leaves only ids above 600 active, and the count of two below assumes the
			// data holds exactly two such recipes.
			Assert.Equal(tile.Recipe.Id > 600, tile.gameObject.activeSelf);
			if (tile.gameObject.activeSelf)
				shown++;
		}
		Assert.Equal(2, shown);
		// The picked tab swaps to the selected sprite and the other back to normal.
		Assert.Equal("UI/Tab/selected", scene.MaterialImage.sprite.name);
		Assert.Equal("UI/Tab/normal", scene.MenuImage.sprite.name);
	}

	[Fact]
	public void CookingTakesTheSourcesAndWithoutThemChangesNothing()
	{
		TestGame.NewDevice();
		GameDataFoodRecipe cake = GameFoodManager.Instance.GetRecipe(301);
		int had = UserItemManager.Instance.GetCount(cake.Source.Id);
		// A new device holds fewer of the source than the recipe needs, so the first attempt must
		// fail.
		Assert.True(had < cake.Source.Count);

		Assert.False(GameFoodManager.Instance.TryCooking(cake));
		// A failed attempt takes nothing.
		Assert.Equal(had, UserItemManager.Instance.GetCount(cake.Source.Id));

		UserItemManager.Instance.AddItem(cake.Source.Id, cake.Source.Count);
		Assert.True(GameFoodManager.Instance.TryCooking(cake));
		// Having added exactly Count, a success returning to the old count shows cooking took
		// exactly Count.
		Assert.Equal(had, UserItemManager.Instance.GetCount(cake.Source.Id));
	}
}
