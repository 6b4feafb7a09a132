/*
 * Conflict screen for choosing between the server save and the local save. UpdateInformation
 * builds JSONObjects from both Misc sections and shows level and diamond count side by side. It
 * must run before either choice, since the remote callback writes remoteMisc. Each choice first
 * asks for confirmation with the localized warning. Remote overwrites local data, uploads it and
 * reloads the main menu; local closes the screen and uploads the local data.
 */
using UnityEngine;
using UnityEngine.UI;
using I2.Loc;
using CitrusFramework;
using MiniJSON;
using System.Collections.Generic;

public class UISyncView : UIMoveAnimationView {

	public Text remoteLevel;
	public Text remoteDiamond;
	public Text localLevel;
	public Text localDiamond;
	public GameObject quit;

    JSONObject remoteMisc;
    JSONObject localMisc;

	string warningString;

	// Use this for initialization
	void Start () {
		warningString = I2.Loc.ScriptLocalization.Get("Sync_Warning");
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	public void UpdateInformation()
	{
		string json = Singleton<NetworkHost>.Instance.GetRemoteData ();

		JSONObject fullJson = new JSONObject (json, -2);

		remoteMisc = fullJson.GetField ("Misc");
        
        // The local save is a MiniJSON dictionary, so its Misc part is serialized back to text to
        // build the same JSONObject type as the remote side.
        Dictionary<string, object> localInfo = Singleton<NetworkHost>.Instance.GetCurrentLocalSave()["UInfo"] as Dictionary<string, object>;

        string localMiscStr = Json.Serialize( localInfo[ "Misc" ] );

        localMisc = new JSONObject( localMiscStr, -2 );

		remoteLevel.text = I2.Loc.ScriptLocalization.Get("Level") + " " + GetLevel(remoteMisc).ToString();
		remoteDiamond.text = GameUtility.TransformToShorterForm(GetDiamond(remoteMisc));

		localLevel.text = I2.Loc.ScriptLocalization.Get("Level") + " " + GetLevel(localMisc).ToString();
		localDiamond.text = GameUtility.TransformToShorterForm(GetDiamond(localMisc));
	}

	public void SelectRemote()
	{
		CitrusEventManager.instance.Raise(new ShowConfirmationEvent(warningString, new Callback(DidSelectRemote)));
	}

	public void SelectLocal()
	{
		CitrusEventManager.instance.Raise(new ShowConfirmationEvent(warningString, new Callback(DidSelectLocal)));
	}

	void DidSelectRemote()
	{
		Singleton<NetworkHost>.Instance.OverwriteData(remoteMisc);
		Singleton<NetworkHost>.Instance.UploadAllUserData(true);

		// stop all coroutine & pool despawn
		// refresh menuMain

		GameMenuMain.Instance.StopAllCoroutines();
		Singleton<NetworkHost>.Instance.ResetRemote();
		GameMenuMain.Instance.FaderRoot.SetAsLastSibling();
		GameMenuMain.Instance.TurnOffAllWorld();
		PoolManager.DespawnAll();

		UILoadLevelManager.LoadMainMenu(true, GameMenuMain.Instance.FaderRoot);
	}

	void DidSelectLocal()
	{
		CitrusEventManager.instance.Raise(new ConfirmationCloseEvent());
		Close();

		Singleton<NetworkHost>.Instance.ResetRemote();
		Singleton<NetworkHost>.Instance.UploadAllUserData(true);
	}

	int GetLevel(JSONObject json)
	{
        return (int)json.GetField("mlv").n;
	}

	int GetDiamond(JSONObject json)
	{
		// items maps ids to counts stored as text; int.Parse throws if the entry is not an
		// integer.
		return int.Parse(json.GetField("items").ToDictionary()["1"]);
	}

	int GetCoin(JSONObject json)
	{
		return int.Parse(json.GetField("items").ToDictionary()["0"]);
	}
}
