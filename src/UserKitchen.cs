/// <summary>
/// Kitchen save; only named as an optional argument (UIRecipeList.Show), nothing reads it.
/// </summary>
public class UserKitchen {
}
