/// <summary>
/// Item ids of the resources.
/// </summary>
public class Item
{
	public static class ResourceTypes
	{
		public const int CitrusCoin = UserItemManager.diamondId;
	}
}
