/// <summary>
/// Google Play receipt details sent with PurchaseItemCmd for the server to check.
/// </summary>
public class ReceiptData {
	public string keyObject = string.Empty;
	public string packageName = string.Empty;
	public string productId = string.Empty;
	public string receipt = string.Empty;
}
