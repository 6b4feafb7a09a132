using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Purchasing;
using Facebook.Unity;
using MiniJSON;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using CitrusFramework;

#if UNITY_IPHONE
using UnityEngine.iOS;
#endif

public class UnityIAPController : IStoreListener {
	private IStoreController controller;                        // The Unity Purchasing system.
	private IExtensionProvider extensions;                      // The store-specific Purchasing subsystems.
	
	public const string UnlockNextWorld = "com.fenberio.citrusjoy.unlockworld";
	
	public const string StarterPack     = "com.fenberio.citrusjoy.diamond21";		
	public const string DavinciPack     = "com.fenberio.citrusjoy.davinci";
	public const string HotDealPack     = "com.fenberio.citrusjoy.diamond31";
	
	public const float UnlockNextWorldPrice = .99f;
	public const float StarterPackPrice = 2.99f;
	public const float DavinciPackPrice = 4.99f;
	
	public const int DavinciPackDiamond = 135;

	public enum SpecialPackType { }

    List<string> unknownError = new List<string>();

	public string currentPurchase = string.Empty;		
	
	public List<object> unfinishedProducts = new List<object> ();
	#region Step 1 - Setup

	public UnityIAPController() {
		// Create a builder, first passing in a suite of Unity provided stores.
		ConfigurationBuilder builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
		builder.AddProduct("com.fenberio.citrusjoy.diamond01", ProductType.Consumable);
		builder.AddProduct("com.fenberio.citrusjoy.diamond02", ProductType.Consumable);
		builder.AddProduct("com.fenberio.citrusjoy.diamond03", ProductType.Consumable);
		builder.AddProduct("com.fenberio.citrusjoy.diamond04", ProductType.Consumable);
		builder.AddProduct("com.fenberio.citrusjoy.diamond05", ProductType.Consumable);
		builder.AddProduct("com.fenberio.citrusjoy.diamond06", ProductType.Consumable);
		
		//Special Offer case
		builder.AddProduct("com.fenberio.citrusjoy.diamond11", ProductType.Consumable);
		builder.AddProduct("com.fenberio.citrusjoy.diamond12", ProductType.Consumable);
		builder.AddProduct("com.fenberio.citrusjoy.diamond13", ProductType.Consumable);
		builder.AddProduct("com.fenberio.citrusjoy.diamond14", ProductType.Consumable);
		builder.AddProduct("com.fenberio.citrusjoy.diamond15", ProductType.Consumable);
		builder.AddProduct("com.fenberio.citrusjoy.diamond16", ProductType.Consumable);
		
		builder.AddProduct(StarterPack, 	 ProductType.Consumable);
		builder.AddProduct(HotDealPack, 	 ProductType.Consumable);
		builder.AddProduct(UnlockNextWorld,  ProductType.Consumable);
		builder.AddProduct(DavinciPack, 	 ProductType.Consumable);
		
		UnityPurchasing.Initialize(this, builder);
	}
	#endregion
	//  
	// --- IStoreListener
	//
	
	//
	//STEP 2 - initialized
	//
	public void OnInitialized(IStoreController controller, IExtensionProvider extensions) {
		// Purchasing has succeeded initializing. Collect our Purchasing references
		GameDebug.Log("Unity IAP initialized");
		
		this.controller = controller;
		this.extensions = extensions;
		
		foreach (Product product in controller.products.all) {
			GameDebug.Log (product.metadata.localizedTitle);
			GameDebug.Log (product.metadata.localizedDescription);
			GameDebug.Log (product.metadata.localizedPriceString);
		}
	}
	
	//
	//Problem with initialization
	//possibly connection of user to appstore/googlestore not possible
	//either app not authorized or device not authorized				
	//
	public void OnInitializeFailed(InitializationFailureReason error) {
		GameDebug.Log("Unity IAP failed. The reason is " + error.ToString() );
	}
	
	//
	//STEP3 - process purchase
	//
	public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e) {
		//Obtain reciept
		//Verify receipt with server
		
		GameDebug.Log("Purchase Finished", "IAP",  e.purchasedProduct.definition.id);

        GameDebug.Log("Receipt is " + e.purchasedProduct.receipt);
        var parsedReceipt = Json.Deserialize(e.purchasedProduct.receipt) as Dictionary<string, object>;
        Dictionary<string, string> tokens = new Dictionary<string, string>();
        var parsedPayload = Json.Deserialize(parsedReceipt["Payload"] as string) as Dictionary<string, object>;
        tokens.Add("signature", parsedPayload["signature"] as string);
        tokens.Add("originalJson", parsedPayload["json"] as string);

		if (!string.IsNullOrEmpty(Singleton<NetworkHost>.Instance.currentReceiptID))
        {
            IAPData socialIAP = UserSocialManager.Instance.SocialSave.VerityIAPDic[Singleton<NetworkHost>.Instance.currentReceiptID];
            socialIAP.tokens = tokens;

            UserSocialManager.Instance.SocialSave.SetIAPState(Singleton<NetworkHost>.Instance.currentReceiptID, IAPData.IAPState.FinishPurchase);
            UnityScene.GetCurrentScene().StartCoroutine(UserSocialManager.Instance.crVerify(Singleton<NetworkHost>.Instance.currentReceiptID, tokens, e.purchasedProduct.definition.id));
        }
        else
        {
            string receiptID = UnbiasedTime.Instance.Now().Ticks.ToString();
            receiptID = SystemInfo.deviceUniqueIdentifier + "_" + receiptID;

            IAPData socialIAP = new IAPData(receiptID, e.purchasedProduct.definition.id,
                IAPData.IAPState.BeginPurchase, -1, null);

            UserSocialManager.Instance.SocialSave.SetIAPData(socialIAP);

            socialIAP.tokens = tokens;
            UserSocialManager.Instance.SocialSave.SetIAPState(receiptID, IAPData.IAPState.FinishPurchase);
        }

		return PurchaseProcessingResult.Complete;
	}
	
	//
	//Problem with purchase
	//This is NEVER called during processPurchase
	//always called after the purchase pop-up
	//purchase has been cancelled, error with vendor, error with payment
	//
	public void OnPurchaseFailed(Product i, PurchaseFailureReason p) {
		CitrusEventManager.instance.Raise(new BlockUserInput(false));

        if (p != UnityEngine.Purchasing.PurchaseFailureReason.UserCancelled)
        {
            CitrusEventManager.instance.Raise(new ShowMessageEvent("Internet_Unconnect_Des"));
        }

        UserSocialManager.Instance.SocialSave.SetIAPState(Singleton<NetworkHost>.Instance.currentReceiptID, IAPData.IAPState.Failed);
        //user cancelled	=> happen when other state is suspended
        //2. product unavailable 
        //3. signature mismatch			
        //4. payment declined 	
        ProcessFailure(i.definition.id, p.ToString());

        Singleton<NetworkHost>.Instance.currentReceiptID = string.Empty;
		GameDebug.Log("Purchase Failed", "IAP", "Reason is " + p.ToString());
	}

	public void PurchaseIAP(string product) {
		if (controller == null) {
			CitrusEventManager.instance.Raise(new BlockUserInput(false));
            CitrusEventManager.instance.Raise(new ShowMessageEvent("Internet_Unconnect_Des"));
            ProcessFailure (product, "No Controller");
            Singleton<NetworkHost>.Instance.currentReceiptID = string.Empty;
		}
		else {			
			string receiptID = UnbiasedTime.Instance.Now().Ticks.ToString();
			receiptID = SystemInfo.deviceUniqueIdentifier + "_" + receiptID;

            GameDebug.Log("Purchase Start", "IAP", product+"\n ReceiptId :" + receiptID);

			Product req = GetProductById(product);

			if (req==null) {
				GameDebug.Log ("iap product is null");
				CitrusEventManager.instance.Raise(new BlockUserInput(false));
				return;
			}

            Singleton<NetworkHost>.Instance.currentReceiptID = receiptID;

            IAPData socialIAP = new IAPData(receiptID, product,
                IAPData.IAPState.BeginPurchase, -1, null);

            UserSocialManager.Instance.SocialSave.SetIAPData(socialIAP);

			controller.InitiatePurchase(product);
        }
    }

	public Product GetProductById(string product) {
		if (controller==null) {
			return null;
		}				
		
		return controller.products.WithID (product);
	}
	
	public void FinalizePurchase(string product) {
		if (controller==null) { return; }
		
		var req = GetProductById (product);
		if (req != null) {
			controller.ConfirmPendingPurchase (req);
		}					
	}
	
	#region Facebook
	public void HandlePayFacebookProductResult (IPayResult result) {
		if (FacebookUtility.ResultValid (result)) {
			GameDebug.Log (result.RawResult);

			if (result.ResultDictionary.ContainsKey("error_code")) {
				CitrusEventManager.instance.Raise(new BlockUserInput(false));

				ProcessFailure(currentPurchase, result.ResultDictionary["error_message"] as string);
				currentPurchase = string.Empty;
			}
			else
			{
				FB.API("/" + result.ResultDictionary["purchase_token"] + "/consume?access_token=" + AccessToken.CurrentAccessToken.TokenString
					   , HttpMethod.POST,  HandleConsumeFacebookProduct);
			}
        }
		else {
			CitrusEventManager.instance.Raise(new BlockUserInput(false));

			ProcessFailure(currentPurchase, "Result_Not_Valid");
			currentPurchase = string.Empty;

        }
    }
	
	public void HandleRetriveFacebookProducts(IGraphResult result) {
		if (FacebookUtility.ResultValid (result)) {
			GameDebug.Log (result.RawResult);
		}
	}
	
	public void HandleConsumeFacebookProduct(IGraphResult result) {
		if (FacebookUtility.ResultValid (result)) {
			var wrapped = new JSONObject (result.RawResult);
			if (wrapped.GetField("success").b) {
                UserSocialManager.Instance.GrantGift(currentPurchase, false);
                CitrusEventManager.instance.Raise(new BlockUserInput(false));
				
				Singleton<NetworkHost>.Instance.UploadAllUserData();
				currentPurchase = string.Empty;
			}
			else {
				CitrusEventManager.instance.Raise(new BlockUserInput(false));
				
				ProcessFailure(currentPurchase, "Consume_Fail");
				currentPurchase = string.Empty;
            }
        }
		else {
			CitrusEventManager.instance.Raise(new BlockUserInput(false));

			ProcessFailure(currentPurchase, "Result_Not_Valid");
			currentPurchase = string.Empty;

        }
	}
	
	public void HandleFetchUnconsumedProducts(IGraphResult result) {
		Singleton<NetworkHost>.Instance.currentProcesses --;
		
		if (FacebookUtility.ResultValid (result)) {
			var datas = result.ResultDictionary["data"];
			
			unfinishedProducts = datas as List<object>;
		}

	}
	#endregion

	// 
	// --- Utility
	//      
	public void ProcessPayment(float price, string id)
	{
		Singleton<BIUtility>.Instance.StartPurchaseIAP (id, price);
		CitrusEventManager.instance.Raise(new BlockUserInput(true));
		PurchaseIAP(id);
	}
	
	public void ProcessFailure(string productId, string reason)
	{
		Singleton<BIUtility>.Instance.FailIAP(productId, reason);
        long failCount = UserStatusManager.Instance.GetFailPurchaseCount();
        UserStatusManager.Instance.SetFailPurchaseCount(failCount + 1);
    }
	
	public void ProcessSuccess(string productId, float price, bool bVerify = true) {
		Singleton<BIUtility>.Instance.PurchaseIAP(productId, price, bVerify);

        UserStatusManager.Instance.SetFailPurchaseCount(0);
        UserStatusManager.Instance.SetLastFailPurchaseCount(0);
	}
}
