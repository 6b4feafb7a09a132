/// <summary>
/// Sends a store purchase and its receipt.
/// </summary>
public class PurchaseItemCmd : UploadCmd
{
	public string ItemId;
	public string ReceiptId;
	public string ProjectName;
	public string Platform;
	public ReceiptData receiptData;

	public PurchaseItemCmd() : base(CmdType.PurchaseItem)
	{
	}
}
