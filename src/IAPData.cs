using System.Collections.Generic;

/// <summary>
/// One store purchase followed through its verification, keyed by its receipt id in
/// UserSocial.VerityIAPDic and saved with it. tokens holds the store's "signature" and
/// "originalJson" once the purchase is done.
/// </summary>
public class IAPData {
	public enum IAPState {
		BeginPurchase,
		FinishPurchase,	// paid, not yet verified: still to be granted
		BeginVerify,	// sent to the receipt check: still to be granted
		Verified,
		Failed,
		DelayPurchase,
		End,
	}

	public string ReceiptID = string.Empty;
	public string ItemID = string.Empty;
	public IAPState State = IAPState.BeginPurchase;
	// Passed as -1 by every caller; kept as given.
	public int Count = -1;
	public Dictionary< string, string > tokens;

	public IAPData() {
	}

	public IAPData( string receiptId, string itemId, IAPState state, int count, Dictionary< string, string > tokens ) {
		ReceiptID = receiptId;
		ItemID = itemId;
		State = state;
		Count = count;
		this.tokens = tokens;
	}
}
