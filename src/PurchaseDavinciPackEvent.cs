using CitrusFramework;

/// <summary>
/// The Davinci pack was bought.
/// </summary>
public class PurchaseDavinciPackEvent : CitrusGameEvent
{
}
