/*
 * Holds the saved player state for one user id: a list of long values indexed by StatusType, lists
 * for tutorials, unlocks, achievements, comics and map rewards, and identity and profile strings.
 * Read loads each part only when its tag exists, clearing absent lists and padding a short status
 * list. Write stores every part under its tag. Reset returns everything to defaults, and
 * ResetStatus seeds a few status slots. The list properties hand out the stored lists themselves,
 * so callers change saved state by editing them.
 */
using UnityEngine;
using System.Collections.Generic;
using CitrusFramework;

public class UserStatus : UserData {
	/// <summary>
	/// Each member is an index into the status list, and Count is that list's length, 67. Saved
	/// values are read by position, so new members belong just before Count; inserting one earlier
	/// would shift every later saved value.
	/// </summary>
	public enum StatusType{
		None = -1,
		MainLevel, //0
		UnlockWorld, //1
		StarRewardID, //2
		StaminaTicks, //3
		MagicTicks, //4
		SavedCurrentTicks, //5
		ChallengeScore, //6
		KitchenUnlockIndex, //7
		KitchenStoreUnlockTimes, //8
		UpdateTicks, //9
		CurrentDay, //10
		UnlockLevel, //11
		TotalLifeSend, //12
		TotalLifeReceive, //13
		TotalUnlockSend, //14
		UnlimitedStaminaTicks, //15
		TotalIAP, //16
		TotalPlusFiveAdSeen, //17
		PlusFiveAdTicks, //18
		TotalFreeSkinAdSeen, //19
		FreeSkinAdTicks, //20
		MusicToggle, //21
		SoundToggle, //22
		NotificationToggle, //23
		TotalMapAdSeen, //24
		MapAdTicks, //25
		CurrentMonth, //26
		CurrentYear, //27
		FacebookRewardReceived, //28
		PendingCoin, //29
		PendingDiamond, //30
		UpdateUserInfoInRank, //31
		FeedbackTimes, //32
		FeedbackTimesDaily, //33
		SessionCount, //34
		RatingMaxLevel, //35
		RatingTime, //36
		RatingReward, //37
		SkinUses, //38
		ConsecutiveLogin, //39
		LastLoginTime, //40
		LastUsedCharId, //41
		ABTestId,   //42
		RegisterDate,	//43
		StarterPackReceived,	//44
		AccumulateLogin,		//45
		LastMapStatus,			//46
		LastVisitedLevel,		//47
		PurchaseDavinci,		//48
		StaminaTicksUTC,       //49
		StarterPackPopup,       //50
		StarterPackPopupCount,  //51
		PurchaseFailCount,      //52
		LastPurchaseFailCount,  //53
		PurchaseHotDeal,        //54
		LastUsedOwnedCharId, 	//55
		ClawMachineTicks,	    //56
		FreeClawMachineUsed,    //57
		UnfinishedClawRewardId, //58
		DuplicateItemExchange,  //59
		DuplicateItemType,      //60
		TutorLottoryUsed,		//61
		HaveNewSkin,			//62
		LastInterstitialTicks,	//63
		ClawMachinePopup, 		//64
		FreeStaminaCount,       //65
		FreeStaminaTicks,		//66

		Count
	};
	
	#region SaveName
	/// <summary>
	/// Returned by GetFileName as the save file name.
	/// </summary>
	public static string SaveName = "UserStatus";
	/// <summary>
	/// Brought up to StatusType.Count entries by RefreshStatus after loading or reset.
	/// </summary>
	protected List< long > mStatus = new List< long >();
	protected List< long > mTutors = new List< long >();
	protected List< int > mAchievement = new List< int >();
	protected List< int > mComic = new List< int >();
	protected List< int > mUnlock = new List< int >();
	protected List< int > mMapRewardCollection = new List< int >();
	// unique ID
	protected string mUid = string.Empty;
	// device ID
	protected string mDid = string.Empty;
	// Facebook ID
	protected string mFBid = string.Empty;
	protected string mAdId = string.Empty;
	protected string mDataId = string.Empty;

	/// <summary>
	/// Not read, written or cleared by Reset, so it holds only what is set during the session.
	/// </summary>
	protected string mIconUrl = string.Empty;
	private List<byte> mIcon = new List<byte>();

	private string mName = string.Empty;
	private string mActiveTime = string.Empty;
	/// <summary>
	/// This default stays when no Version tag is saved, and Reset restores it.
	/// </summary>
	private string mVersion = "1.0";

	#endregion

	//TagName
	#region TagName
	protected string mStatusName = "PlayerStatus";
	/// <summary>
	/// These names, passed through TagWithId, key each part in the save file. Renaming one means
	/// data saved under the old name is no longer found, and that part keeps or falls back to its
	/// default.
	/// </summary>
	protected string mTutorialName = "TutorialChapter";
	protected string mAchievementName = "PlayerAchievement";
	protected string mComicName = "PlayerComic";
	protected string mMapRewardName = "MapRewardCollection";
	protected string mSkinUnlockName = "SkinUnlocks";
	protected string mUidName = "Uid";
	protected string mDidName = "Did";
	protected string mFBIdName = "FBID";
	protected string mAdIdName = "AdID";
	protected string mDataIdName = "DataID";
	private string mNameName = "Name";
	private string mIconName = "Icon";
	private string mActiveTimeName = "ActiveTime";
	private string mVersionName = "Version";
	#endregion
	
	public UserStatus( int id ) : base( id ) {
	}
	
	#region Basic
	/// <summary>
	/// When the status tag is absent, mStatus is left as it was, while the other lists are cleared
	/// instead. String fields keep their current values when their tag is missing.
	/// </summary>
	public override void Read( ES2Reader reader ) {
		if ( TagExists( mStatusName ) ) {
			mStatus = reader.ReadList< long >( TagWithId( mStatusName ) );
			// A saved list of another length is only padded: a save with 60 slots gains 7 zeros,
			// and a longer one is kept as it is.
			if ( mStatus.Count != (int)StatusType.Count ) {
				RefreshStatus();
			}
		}
		
		if ( TagExists( mTutorialName ) ) {
			mTutors = reader.ReadList< long >( TagWithId( mTutorialName ) );
		}
		else {
			ResetTutors();
		}
		
		if ( TagExists( mSkinUnlockName ) ) {
			mUnlock = reader.ReadList< int >( TagWithId( mSkinUnlockName ) );
		}
		else {
			ResetUnlocks();
		}

		if ( TagExists( mAchievementName ) ) {
			mAchievement = reader.ReadList< int >( TagWithId( mAchievementName ) );
		}
		else {
			ResetAchievements();
		}

		if ( TagExists( mComicName ) ) {
			mComic = reader.ReadList< int >( TagWithId( mComicName ) );
		}
		else {
			ResetComics();
		}
		
		if ( TagExists( mMapRewardName ) ) {
			mMapRewardCollection = reader.ReadList< int >( TagWithId( mMapRewardName ) );
		}
		else {
			ResetMapRewards();
		}

		if ( TagExists( mUidName ) ) {
			mUid = reader.Read< string >( TagWithId( mUidName ) );
		}
		if ( TagExists( mDidName ) ) {
			mDid = reader.Read< string >( TagWithId( mDidName ) );
		}
		if ( TagExists( mFBIdName ) ) {
			mFBid = reader.Read< string >( TagWithId( mFBIdName ) );
		}
		if ( TagExists( mAdIdName ) ) {
			mAdId = reader.Read< string >( TagWithId( mAdIdName ) );
		}
		if ( TagExists( mDataIdName ) ) {
			mDataId = reader.Read<string>( TagWithId( mDataIdName ) ); 
		}
		if ( TagExists( mNameName ) ) {
			mName = reader.Read< string >( TagWithId( mNameName ) ); 
		}
		if ( TagExists( mIconName ) ) {
			mIcon = reader.ReadList< byte >( TagWithId( mIconName ) ); 
		}
		if ( TagExists( mActiveTimeName ) ) {
			mActiveTime = reader.Read< string >( TagWithId( mActiveTimeName ) ); 
		}
		if ( TagExists( mVersionName ) ) {
			mVersion = reader.Read< string >( TagWithId( mVersionName ) ); 
		}
	}
	
	/// <summary>
	/// Writes every part on each call, empty lists and strings included; IconUrl is not written.
	/// </summary>
	public override void Write( ES2Writer writer ) {
		writer.Write< long >( Status, TagWithId( mStatusName ) );
		writer.Write< long >( Tutors, TagWithId( mTutorialName ) );
		writer.Write< int >( Unlocks, TagWithId( mSkinUnlockName ) );
		writer.Write< int >( Achievements, TagWithId( mAchievementName ) );
		writer.Write< int >( Comics, TagWithId( mComicName ) );			
		writer.Write< int >( MapRewardCollection, TagWithId( mMapRewardName ) );

		writer.Write< string >( mUid, TagWithId( mUidName ) );
		writer.Write< string >( mDid, TagWithId( mDidName ) );
		writer.Write< string >( mFBid, TagWithId( mFBIdName ) );
		writer.Write< string >( mAdId, TagWithId( mAdIdName ) );
		writer.Write< string >( mDataId, TagWithId( mDataIdName ) );
		writer.Write< string >( mName, TagWithId( mNameName ) );
		writer.Write< byte >( mIcon, TagWithId( mIconName ) );
		writer.Write< string >( mActiveTime, TagWithId( mActiveTimeName ) );
		writer.Write< string >( mVersion, TagWithId( mVersionName ) );
	}
	
	protected override string GetFileName() {
		return SaveName;
	}
	#endregion

	#region Reset

	/// <summary>
	/// Base state is reset first, then every list and string goes back to its default.
	/// </summary>
	public override void Reset() {
		base.Reset();

		ResetStatus();
		ResetTutors();
		ResetUnlocks();
		ResetAchievements();
		ResetComics();
		ResetMapRewards();

		mUid = string.Empty;
		mDid = string.Empty;
		mFBid = string.Empty;
		mAdId = string.Empty;
		mDataId = string.Empty;
		mName = string.Empty;
		mIcon.Clear ();
		mActiveTime = string.Empty;
		mVersion = "1.0";
	}

	/// <summary>
	/// The list is cleared and refilled with zeros before any slot is set; without RefreshStatus
	/// the indexed writes would throw on the empty list. UnlockWorld starts at -1 and the three
	/// toggles at 1, while UpdateTicks and CurrentDay come from UnbiasedTime.
	/// </summary>
	protected void ResetStatus() {
		mStatus.Clear();
		RefreshStatus();
		
		mStatus[ (int)StatusType.MainLevel ] = 0;
		mStatus[ (int)StatusType.UnlockWorld ] = -1;
		mStatus[ (int)StatusType.UpdateTicks ] = UnbiasedTime.Instance.Now().Ticks;
		mStatus[ (int)StatusType.CurrentDay ] = UnbiasedTime.Instance.Now().Day;
		
		mStatus[ (int)StatusType.MusicToggle ] = 1;
		mStatus[ (int)StatusType.SoundToggle ] = 1;
		mStatus[ (int)StatusType.NotificationToggle ] = 1;
	}

	/// <summary>
	/// Appends zeros until the list reaches StatusType.Count and never removes entries.
	/// </summary>
	private void RefreshStatus(){
		if ( mStatus.Count < (int)StatusType.Count ) {
			for ( int i = mStatus.Count; i < (int)StatusType.Count; ++i ) {
				mStatus.Add( 0 );
			}
		}
	}

	protected void ResetTutors() {
		mTutors.Clear();
	}
	
	protected void ResetUnlocks() {
		mUnlock.Clear();
	}

	protected void ResetAchievements() {
		mAchievement.Clear();
	}

	protected void ResetComics() {
		mComic.Clear();
	}
	
	protected void ResetMapRewards() {
		mMapRewardCollection.Clear();
	}
	#endregion
	
	#region Properties
	/// <summary>
	/// Returns the stored list itself, so edits made through it are what the next Write saves.
	/// </summary>
	public List< long > Status {
		get {
			return mStatus;
		}
	}

	public List< long > Tutors {
		get {
			return mTutors;
		}
	}

	public List< int > Achievements {
		get {
			return mAchievement;
		}
	}

	public List< int > Comics {
		get {
			return mComic;
		}
	}

	public List< int > Unlocks {
		get {
			return mUnlock;
		}
	}
	
	public List< int > MapRewardCollection {
		get {
			return mMapRewardCollection;
		}
	}
	
	public string Uid {
		get {
			return mUid;
		}
		set {
			mUid = value;
		}
	}
	public string Did {
		get {
			return mDid;
		}
		set {
			mDid = value;
		}
	}
	public string FBid {
		get {
			return mFBid;
		}
		set {
			mFBid = value;
		}
	}
	public string AdId {
		get {
			return mAdId;
		}
		set {
			mAdId = value;
		}
	}
	public string DataId {
		get {
			return mDataId;
		}
		set {
			mDataId = value;
		}
	}

	public string IconUrl {
		get {
			return mIconUrl;
		}
		set {
			mIconUrl = value;
		}
	}

	/// <summary>
	/// Replacing the list here changes what Write stores next and what Reset clears.
	/// </summary>
	public List< byte > Icon {
		get {
			return mIcon;
		}
		set {
			mIcon = value;
		}
	}
	
	public string Name {
		get {
			return mName;
		}
		set {
			mName = value;
		}
	}	
	public string ActiveTime {
		get {
			return mActiveTime;
		}
		set {
			mActiveTime = value;
		}
	}
	public string Version {
		get{
			return mVersion;
		}
		set{
			mVersion = value;
		}
	}
	#endregion
}
