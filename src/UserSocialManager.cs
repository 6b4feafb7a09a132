/*
 * Keeps the current user's social save and uses it for friend lookups, friend rankings and in-app
 * purchase bookkeeping. Friend ids that miss the local cache are queued in a waiting list.
 * FetchWaitingFriendInfos sends that list to the network host, and SetWaitingFriendInfoIds takes
 * ids off it as friend data comes back. Purchases move through states kept on the social save:
 * crVerify posts a Google Play receipt and sets the state, ReceiveIAP_Pack grants the goods
 * through GrantGift, and RemoveFinishedIAPData prunes the finished receipts.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using MiniJSON;
using CitrusFramework;

public class UserSocialManager  {
    /// <summary>
    /// Lazily created singleton; it stays null until Instance is first read.
    /// </summary>
    private static UserSocialManager sSelf = null;

    public UserSocial SocialSave = null;

    List<string> waitingFriendInfoIds = new List<string>();

    public UserSocialManager() {

    }

    /// <summary>
    /// The first read builds the manager and runs Init, so UserStatusManager must already have a
    /// current user at that point.
    /// </summary>
    public static UserSocialManager Instance {
        get {
            if (sSelf == null) {
                sSelf = new UserSocialManager();
                sSelf.Init();
            }
            return sSelf;
        }
    }

    protected void Init() {
        SocialSave = new UserSocial(UserStatusManager.Instance.GetCurrentUser());
    }

    public void SaveData() {
        SocialSave.Save();
    }

    /// <summary>
    /// Returns null when the friend is not cached yet; that id is then queued once in the waiting
    /// list for a later FetchWaitingFriendInfos call.
    /// </summary>
    public FriendInfo GetFriendInfo(string id, bool immediately = true) {
    
        FriendInfo info = null;

        // The current user is never looked up in the social cache; a fresh FriendInfo is built
        // from the status manager with only Icon and Name set.
        if (string.Compare(id, UserStatusManager.Instance.GetCurrentUserId()) == 0) {
        
            info = new FriendInfo();
            info.Icon = UserStatusManager.Instance.GetIcon();
            info.Name = UserStatusManager.Instance.GetName();
            return info;
        }

        if (!SocialSave.TrytoGetFriendInfo(id, out info)) {
            
            // The Contains check stops repeated misses for one id from queuing it more than once.
            if (!waitingFriendInfoIds.Contains(id)) {
                waitingFriendInfoIds.Add(id);
            }
        }

        return info;     
    }

    /// <summary>
    /// Takes the ids of the friends received out of the waiting list. Friends that were never
    /// queued are ignored.
    /// </summary>
    public void SetWaitingFriendInfoIds(List<FriendInfo> friends) {

        // The loop also stops early once the waiting list is empty, so the rest of the friends
        // list is not scanned.
        for (int i = 0; (waitingFriendInfoIds.Count > 0) && (friends.Count > i); ++i) {

            var info = friends[i];
            if (waitingFriendInfoIds.Contains(info.UDID)) {
                waitingFriendInfoIds.Remove(info.UDID);
            }          
        }

      
    }

    public void FetchWaitingFriendInfos() {
        if (waitingFriendInfoIds.Count > 0) {
            Singleton<NetworkHost>.Instance.FetchFriends(waitingFriendInfoIds);
        }
    }
    
    public void FetchAllFriendInfos() {
        if (SocialSave.FriendIDs.Count > 0) {
            Singleton<NetworkHost>.Instance.FetchFriends(SocialSave.FriendIDs);            
        }
    }

    /// <summary>
    /// Looks up every stored friend id and drops ids that are not cached; those are queued by
    /// GetFriendInfo. The rest are ordered with a selection sort.
    /// </summary>
    public List<FriendInfo> GetFriendsRank() {
        var IDs = SocialSave.FriendIDs;
        var friendTempInfos = new List<FriendInfo>();
        for (int i = 0; i<IDs.Count; ++i) {
            string id = IDs[i];
            var info = GetFriendInfo(id, true);
            if (info != null) {
                friendTempInfos.Add(info);
            } 

        }

        var friends = new List<FriendInfo>();
        // Each pass picks the highest Progress, with TotalStar breaking ties, and an earlier entry
        // wins a full tie. Example: A(Progress 5, stars 10), B(5, 12), C(7, 3) come out as C, B,
        // A.
        while (friendTempInfos.Count > 0) {

            FriendInfo best = null;
            foreach (var tempFriend in friendTempInfos) {
                if (best == null) {
                    best = tempFriend;
                    continue;
                }
                if (tempFriend.Progress > best.Progress) {
                    best = tempFriend;
                    continue;
                }
                if ((tempFriend.Progress == best.Progress) && (tempFriend.TotalStar > best.TotalStar)) {
                    best = tempFriend;
                }   
            }
            friends.Add(best);
            friendTempInfos.Remove(best);
        }
        return friends;
    }

    /// <summary>
    /// Keeps the order of scores and gives one FriendInfo per entry. When an id is not cached, a
    /// placeholder with only UDID set stands in, so the result always has the same count as scores.
    /// </summary>
    public List<FriendInfo> GetLevelRank (int levelId, List<FriendScore> scores) {

        var friendsTempInfo = new List<FriendInfo>();

        for (int i = 0; i < scores.Count; ++i) {

            string UDID = scores[i].UDID;
            var info = GetFriendInfo(UDID, true);
            if (info == null) {
                info = new FriendInfo();
                info.UDID = UDID;
            }
            friendsTempInfo.Add(info);

        }

        return friendsTempInfo;
    }

    /// <summary>
    /// Copies scores so the caller's list is not emptied, then sorts by score, highest first.
    /// </summary>
    public List<FriendInfo> GetFriendsLevelRank (int levelId, List<FriendScore> scores) {

        List<FriendScore> remaining = new List<FriendScore>(scores.ToArray());
        List<FriendScore> sorted =  new List<FriendScore>();
        while (remaining.Count > 0) {
            FriendScore best = null;
            foreach (var s in remaining) {
                if (best == null) {
                    best = s;
                    continue;
                }
                // Scores are numeric strings parsed on every comparison; a non-numeric Score makes
                // int.Parse throw. Example: "300", "500", "300" sorts as 500, then the first 300,
                // then the second 300.
                int score = int.Parse(s.Score);
                int bestScore = int.Parse(best.Score);
                if ( score > bestScore) {
                    best = s;
                }
            }
            remaining.Remove(best);
            sorted.Add(best);
        }
        return GetLevelRank(levelId, sorted);
    }

    public void UpdatePerDay() {
        SocialSave.UpdatePerDay();
    }

    /// <summary>
    /// Keys are gathered first and removed afterwards, because removing from the dictionary while
    /// its Keys are being enumerated throws InvalidOperationException. The save is written even
    /// when nothing was removed.
    /// </summary>
    public void RemoveFinishedIAPData() {
        var needRemoved = new List<string>();
        foreach (var receipt in SocialSave.VerityIAPDic.Keys) {
            if (CanBeRemoved(receipt)) {
                needRemoved.Add(receipt);
            }
        }

        for (int i = 0; i < needRemoved.Count; ++i) {
            SocialSave.VerityIAPDic.Remove(needRemoved[i]);
        }

        needRemoved.Clear();

        SocialSave.Save();
    }

    /// <summary>
    /// Receipts still in BeginVerify or FinishPurchase are kept; any other state counts as done.
    /// </summary>
    bool CanBeRemoved(string receipt) {
        var state = SocialSave.GetIAPState(receipt);
        if ((state == IAPData.IAPState.BeginVerify) || (state == IAPData.IAPState.FinishPurchase)) {
            return false;
        }
        return true;
    }

    void VerityIAP(string receipt) {
        var iapData = SocialSave.VerityIAPDic[receipt];
        var state = SocialSave.GetIAPState(receipt);

        switch (state) {
            case IAPData.IAPState.BeginVerify:
                Singleton<NetworkHost>.Instance.PurchaseItem(iapData.ItemID, receipt, iapData.tokens);
                break;

            case IAPData.IAPState.DelayPurchase:                
                break;
        }
    }
    public void RefundIAP_Pack(string receipt) {
    }
    /// <summary>
    /// Goods are granted only while the save reports the receipt as waiting. The upload and the
    /// input unblock happen in either case.
    /// </summary>
    public void ReceiveIAP_Pack(string receipt, Dictionary<string, string> extra, bool bVerify = false) {

        if (SocialSave.ReceiptWaiting(receipt)) {
            IAPData receiptData = SocialSave.VerityIAPDic[receipt];
            string ItemID = receiptData.ItemID;
            GrantGift (ItemID, bVerify);
        }
        Singleton<NetworkHost>.Instance.UploadAllUserData(false);
        CitrusEventManager.instance.Raise(new BlockUserInput (false, true));

    }

    /// <summary>
    /// Picks the reward by product id. The fixed packs grant set amounts and report a fixed price.
    /// Any other id is looked up in the diamond table, and an unknown id grants nothing.
    /// </summary>
    public void GrantGift (string ItemID, bool bVerify = false) {

        if (ItemID == UnityIAPController.UnlockNextWorld) {

            // tempWorld is computed but not read further in this branch.
            int tempWorld = UserStatusManager.Instance.GetUnlockWorld() + 1;

            CitrusEventManager.instance.Raise(new PurchaseUnlockEvent());
            Singleton<NetworkHost>.Instance.iapController.ProcessSuccess(ItemID, 0.99f, bVerify);
        } 

		else if (ItemID == UnityIAPController.StarterPack) {
			UserItemManager.Instance.AddItem(Item.ResourceTypes.CitrusCoin, 125);
			// Grants unlimited stamina through the singleton, the same method the diamond branch
			// calls directly.
			Instance.AddUnlimited();
            GameSkillManager.Instance.GrantSkinForChar(3);
            CitrusEventManager.instance.Raise(new ResourceUpdateEvent());
            Singleton<GameSoundManager>.Instance.Play(Singleton<GameSoundManager>.Instance.earnDiamondSound, 0.1f, true, GameSoundManager.SFXPriority.Kickable, GameSoundManager.SFXSourceType.Basic);
            CitrusEventManager.instance.Raise(new PurchaseStartPackEvent());
            Singleton<NetworkHost>.Instance.iapController.ProcessSuccess(ItemID, 2.99f, bVerify);

		} else if (ItemID == UnityIAPController.DavinciPack) {
			UserItemManager.Instance.AddItem(Item.ResourceTypes.CitrusCoin, 135);
            GameSkillManager.Instance.GrantSkinForChar(3);
			UserStatusManager.Instance.SetDavinciPurchase(1);
            CitrusEventManager.instance.Raise(new ResourceUpdateEvent());
			Singleton<GameSoundManager>.Instance.Play(Singleton<GameSoundManager>.Instance.earnDiamondSound, 0.1f, true, GameSoundManager.SFXPriority.Kickable, GameSoundManager.SFXSourceType.Basic);
			CitrusEventManager.instance.Raise(new PurchaseDavinciPackEvent());
			Singleton<NetworkHost>.Instance.iapController.ProcessSuccess(ItemID, 4.99f, bVerify);

		} else {

			GameDataDiamond data = GameDiamondManager.Instance.GetDiamondDataByItemId(ItemID);
			if (data != null) {

				if (ItemID == UnityIAPController.HotDealPack) {
					UserStatusManager.Instance.SetHotDealPurchase(1);
				}

				Singleton<GameSoundManager>.Instance.Play(Singleton<GameSoundManager>.Instance.earnDiamondSound, 0.1f, true, GameSoundManager.SFXPriority.Kickable, GameSoundManager.SFXSourceType.Basic);
				UserItemManager.Instance.AddItem(Item.ResourceTypes.CitrusCoin, data.diamondInformation.Diamond);
                CitrusEventManager.instance.Raise(new ResourceUpdateEvent());
                Singleton<NetworkHost>.Instance.iapController.ProcessSuccess(ItemID, data.diamondInformation.Price, bVerify);

				// Unlimited == 1 marks a pack that also extends unlimited stamina; the success
				// event carries that flag along with the diamond amount.
				if (data.diamondInformation.Unlimited == 1) { // purchased item is Stamina		
					AddUnlimited();
                    CitrusEventManager.instance.Raise(new DiamondPurchaseSucceedEvent(true, data.diamondInformation.Diamond));
				} else {
                    CitrusEventManager.instance.Raise(new DiamondPurchaseSucceedEvent(false, data.diamondInformation.Diamond));
				}
				
			}
		}

        // Runs for every call, including an ItemID that matched no branch, so the IAP count always
        // goes up by one and is saved.
        int numIAP = UserStatusManager.Instance.GetIAPCount();
        UserStatusManager.Instance.SetIAPCount(numIAP + 1);
        UserStatusManager.Instance.SaveData();
        Singleton<NotificationUtility>.Instance.ResetAllNotification();
    }

    /// <summary>
    /// Stamina duration in minutes comes from the game value table.
    /// </summary>
    public void AddUnlimited () {
		System.TimeSpan unlimitedSpan = System.TimeSpan.FromMinutes( GameValueManager.Instance.GetValue(GameValueManager.LifeItemPrice_UnlimitedStaminaDurationMinutes).Value );

		// Without active unlimited stamina the expiry starts from now; otherwise the existing
		// expiry is pushed later. Example: a 60-minute pack with 30 minutes left gives an expiry
		// 90 minutes from now.
		if( !UserStatusManager.Instance.HaveUnlimitedStamina() ) {
			UserStatusManager.Instance.SetUnlimitedStaminaTicks( ( UnbiasedTime.Instance.Now() + unlimitedSpan ).Ticks );
		} else {
			UserStatusManager.Instance.SetUnlimitedStaminaTicks( UserStatusManager.Instance.GetUnlimitedStaminaTicks() + unlimitedSpan.Ticks );
		}

		// Hours is the hours part of the TimeSpan, so the log leaves out whole days.
		System.TimeSpan leftSpan = new System.DateTime( UserStatusManager.Instance.GetUnlimitedStaminaTicks() ) - UnbiasedTime.Instance.Now();
		GameDebug.Log( "You still have " + leftSpan.Hours + " hours and " + leftSpan.Minutes + " unlimited time" );

	}

    #region IAP extra and verify
    /// <summary>
    /// Coroutine that posts the receipt and its signature to the verify server. It waits up to
    /// about five seconds of frame time, then settles the purchase. The state changes and grants
    /// use NetworkHost's currentReceiptID, not the receiptId parameter. Every outcome clears
    /// currentReceiptID.
    /// </summary>
    public IEnumerator crVerify (string receiptId, Dictionary<string, string> extra, string itemId) {

        // Reads the signature and original JSON straight from the store's extra data; the indexer
        // throws if either key is missing.
        var signature = extra["signature"];
        var receipt = extra["originalJson"];

        var dic = new Dictionary<string, object>();
        dic.Add("ProjectName", "Kepler");
        dic.Add("Platform", "googlePlay");
        dic.Add("receiptData", receipt);
        dic.Add("sign", signature);
        var jsonStr = Json.Serialize(dic);
        GameDebug.Log(jsonStr);
        WWW www = new WWW(ServerSettings.Get("https://kepler-pay.example:8443/check_google_receipt"), System.Text.Encoding.UTF8.GetBytes(jsonStr));
        // The state is set to BeginVerify before waiting, so RemoveFinishedIAPData keeps this
        // receipt while the request is in flight.
        Instance.SocialSave.SetIAPState(Singleton<NetworkHost>.Instance.currentReceiptID, IAPData.IAPState.BeginVerify);
        float timer = 0f;
        float timeOut = 5f;
        bool failed = false;

        // Time accumulates from deltaTime once per frame and yields each frame; the loop ends on
        // completion, on an error, or after timeOut seconds.
        while (!www.isDone && string.IsNullOrEmpty(www.error)) {
            if (timer > timeOut) {
                failed = true;
                break;
            }
            timer += UnityEngine.Time.deltaTime;
            yield return null;
        }

        // On a timeout the goods are still granted, unverified, and the state becomes End.
        if (failed) {
            GameDebug.Log("There is a time out in this purchase");
            CitrusEventManager.instance.Raise(new BlockUserInput (false, true));
            if (extra != null) {
                ReceiveIAP_Pack(Singleton<NetworkHost>.Instance.currentReceiptID, extra);
            }
            Instance.SocialSave.SetIAPState(Singleton<NetworkHost>.Instance.currentReceiptID, IAPData.IAPState.End);
            Singleton<NetworkHost>.Instance.currentReceiptID = string.Empty;
            yield break;
        }

        // A network error is handled like the timeout: unverified grant and state End.
        if (!string.IsNullOrEmpty(www.error)) {
            GameDebug.Log(www.error);
            CitrusEventManager.instance.Raise(new BlockUserInput (false, true));
            if (extra != null) {
                ReceiveIAP_Pack(Singleton<NetworkHost>.Instance.currentReceiptID, extra);
            }
            Instance.SocialSave.SetIAPState(Singleton<NetworkHost>.Instance.currentReceiptID, IAPData.IAPState.End);
            Singleton<NetworkHost>.Instance.currentReceiptID = string.Empty;
        }
        else {
            GameDebug.Log(www.text);
            var result = new JSONObject(www.text, -2, false, false);
            var error = result.GetField("errorCode");
            // errorCode 0 means the server accepted the receipt. The goods are granted with
            // bVerify true and the state becomes Verified. Any other code marks the receipt Failed
            // and reports failure, with no grant.
            if (error.n == 0) {
                GameDebug.Log("Verify success");
                CitrusEventManager.instance.Raise(new BlockUserInput (false, true));
                if (extra != null) {
                    ReceiveIAP_Pack(Singleton<NetworkHost>.Instance.currentReceiptID, extra, true);
                }
                Instance.SocialSave.SetIAPState(Singleton<NetworkHost>.Instance.currentReceiptID, IAPData.IAPState.Verified);
                Singleton<NetworkHost>.Instance.currentReceiptID = string.Empty;
            } else {
                GameDebug.Log("Verify fail");
                CitrusEventManager.instance.Raise(new BlockUserInput (false, true));
                Instance.SocialSave.SetIAPState(Singleton<NetworkHost>.Instance.currentReceiptID, IAPData.IAPState.Failed);
                Singleton<NetworkHost>.Instance.iapController.ProcessFailure(itemId, "Internet Error");
                Singleton<NetworkHost>.Instance.currentReceiptID = string.Empty;
            }
        }
    }
    #endregion

}
