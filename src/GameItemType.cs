/// <summary>
/// The claw machine's item kinds (GameItem.Type).
/// </summary>
public enum GameItemType
{
	MachineSkin = GameItem.Type.MachineSkin,
	MachineSkinCoupon = GameItem.Type.MachineSkinCoupon,
}
