using GameDataEditor;

/// <summary>
/// Read-only view over one kitchen recipe: Source items are cooked into the Target item.
/// </summary>
public class GameDataFoodRecipe : GDEDataWrapper<GDEFoodRecipeData>
{
	/// <summary>
	/// An item id with a count.
	/// </summary>
	public class RecipeItem
	{
		public int Id;
		public int Count;

		public RecipeItem(int id, int count)
		{
			Id = id;
			Count = count;
		}
	}

	private RecipeItem mSource;
	private RecipeItem mTarget;

	public GameDataFoodRecipe()
	{
	}

	public override int Id
	{
		get
		{
			return mGDEData.Id;
		}
	}

	public RecipeItem Source
	{
		get
		{
			if (mSource == null)
				mSource = new RecipeItem(mGDEData.SourceId, mGDEData.SourceCount);
			return mSource;
		}
	}

	/// <summary>
	/// One target item is made per cooking.
	/// </summary>
	public RecipeItem Target
	{
		get
		{
			if (mTarget == null)
				mTarget = new RecipeItem(mGDEData.TargetId, 1);
			return mTarget;
		}
	}
}
