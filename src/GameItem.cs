/// <summary>
/// Kinds of items, as the item table's Type column holds them.
/// </summary>
public class GameItem
{
	public enum Type
	{
		None = 0,
		Resource = 1,
		Recipe = 3,
		Food = 4,
		Reward = 5,
		MachineSkin = 6,
		MachineSkinCoupon = 7,
	}
}
