/*
 * Logs analytics events: every public method passes its own name and its arguments, in parameter
 * order, to Track, which writes them as one GameDebug line tagged "BI" with the values joined by
 * commas.
 */
using UnityEngine;
using CitrusFramework;

/// <summary>
/// Analytics: each call logs one named event with its values.
/// </summary>
public class BIUtility : Singleton<BIUtility>
{
	/// <summary>
	/// FailGame logs the member's name, not its number.
	/// </summary>
	public enum GameFailType
	{
		QuitLevelFail,
		MoveLimitFail,
	}

	/// <summary>
	/// string.Join calls ToString on each value, so FinishGame(3, 17, true) logs "3,17,True" and
	/// FailGame(MoveLimitFail, false) logs "MoveLimitFail,False". A null value becomes an empty
	/// field, and a call with no values logs an empty string.
	/// </summary>
	void Track(string name, params object[] values)
	{
		GameDebug.Log("BI", name, string.Join(",", values));
	}

	public void StartLoading() { Track("StartLoading"); }
	public void EndLoading() { Track("EndLoading"); }
	public void EnterMap() { Track("EnterMap"); }
	public void LinkIAP() { Track("LinkIAP"); }
	public void LinkPackage(string from) { Track("LinkPackage", from); }
	public void QuitGame(bool usedSkin) { Track("QuitGame", usedSkin); }
	public void FailGame(GameFailType type, bool usedSkin) { Track("FailGame", type, usedSkin); }
	public void FinishGame(int movesLeft, int movesUsed, bool usedSkin) { Track("FinishGame", movesLeft, movesUsed, usedSkin); }
	public void CompleteGame(int score, int stars, bool usedSkin, bool oldScore) { Track("CompleteGame", score, stars, usedSkin, oldScore); }
	public void PurchaseCharacter(int cost, int allyId) { Track("PurchaseCharacter", cost, allyId); }
	public void FillStamina(int price) { Track("FillStamina", price); }
	public void UseBattleItem(int itemId) { Track("UseBattleItem", itemId); }
	public void ShareContent(string content) { Track("ShareContent", content); }
	public void Rate(string button) { Track("Rate", button); }
	public void StartWatchAd(string location) { Track("StartWatchAd", location); }
	public void WatchAd(string location, int type, int seconds, int reward, int completed) { Track("WatchAd", location, type, seconds, reward, completed); }
	public void StartPurchaseIAP(string productId, float price) { Track("StartPurchaseIAP", productId, price); }
	public void PurchaseIAP(string productId, float price, bool verified) { Track("PurchaseIAP", productId, price, verified); }
	public void FailIAP(string productId, string reason) { Track("FailIAP", productId, reason); }
}
