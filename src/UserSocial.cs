using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Friends, Facebook requests and store purchases of the player, saved under the file name
/// SaveName. Saved: friend ids, friend requests, helped friends, the Facebook id lists of
/// requests sent, purchases under verification and the last notice id. The Facebook friend lists,
/// friend profiles, scores and pictures are caches filled from the network each session.
/// </summary>
public class UserSocial : UserData {
	public static string SaveName = "UserSocial";

	#region Session caches
	// Facebook friends playing the game ("data" entries of /me/friends).
	public List< object > CurrentFriendList { get; set; } = new List< object >();
	// Facebook id -> entry of CurrentFriendList.
	public Dictionary< string, object > CurrentFriendDictionary = new Dictionary< string, object >();
	// Facebook friends that can be invited.
	public List< object > PendingFriendList { get; set; } = new List< object >();
	// Facebook app requests, sorted by created_time.
	public List< object > RequestsList = new List< object >();
	// Level id -> UDID of a friend standing there on the map.
	public Dictionary< int, string > FriendProgress = new Dictionary< int, string >();
	// Picture URL -> downloaded texture.
	public Dictionary< string, Texture2D > imageDic = new Dictionary< string, Texture2D >();
	public bool bHavePublishPermission = false;

	protected Dictionary< string, FriendInfo > mFriendInfos = new Dictionary< string, FriendInfo >();
	// Level id -> leaderboard among friends / among all players.
	protected Dictionary< string, List< FriendScore > > mFriendScores = new Dictionary< string, List< FriendScore > >();
	protected Dictionary< string, List< FriendScore > > mWorldScores = new Dictionary< string, List< FriendScore > >();
	#endregion

	#region Saved
	// UDIDs of the game-server friends.
	public List< string > FriendIDs = new List< string >();
	// Facebook ids that unlocked a world for this player (at most 3).
	public List< string > HelpedFriends = new List< string >();
	// Facebook ids asked for a life / for a world unlock / sent a life; cleared by UpdatePerDay.
	public List< string > RequestStaminaFacebookIds = new List< string >();
	public List< string > RequestUnlockFacebookIds = new List< string >();
	public List< string > SendStaminaFacebookIds = new List< string >();
	// Receipt id -> purchase.
	public Dictionary< string, IAPData > VerityIAPDic = new Dictionary< string, IAPData >();
	// UDID -> friend request state.
	protected Dictionary< string, MessageData.MState > mRequestFriends = new Dictionary< string, MessageData.MState >();
	protected int mNoticeID = 0;
	#endregion

	#region TagName
	protected string mFriendIDsName = "FriendIDs";
	protected string mHelpedFriendsName = "HelpedFriends";
	protected string mRequestStaminaName = "RequestStaminaFacebookIds";
	protected string mRequestUnlockName = "RequestUnlockFacebookIds";
	protected string mSendStaminaName = "SendStaminaFacebookIds";
	protected string mIAPName = "VerityIAP";
	protected string mRequestFriendsName = "RequestFriends";
	protected string mNoticeIDName = "NoticeID";
	#endregion

	public UserSocial( int id ) : base( id ) {
	}

	#region Basic
	public override void Read( ES2Reader reader ) {
		Reset();
		if ( TagExists( mFriendIDsName ) ) {
			FriendIDs = reader.ReadList< string >( TagWithId( mFriendIDsName ) );
		}
		if ( TagExists( mHelpedFriendsName ) ) {
			HelpedFriends = reader.ReadList< string >( TagWithId( mHelpedFriendsName ) );
		}
		if ( TagExists( mRequestStaminaName ) ) {
			RequestStaminaFacebookIds = reader.ReadList< string >( TagWithId( mRequestStaminaName ) );
		}
		if ( TagExists( mRequestUnlockName ) ) {
			RequestUnlockFacebookIds = reader.ReadList< string >( TagWithId( mRequestUnlockName ) );
		}
		if ( TagExists( mSendStaminaName ) ) {
			SendStaminaFacebookIds = reader.ReadList< string >( TagWithId( mSendStaminaName ) );
		}
		if ( TagExists( mIAPName ) ) {
			VerityIAPDic = reader.ReadDictionary< string, IAPData >( TagWithId( mIAPName ) );
		}
		if ( TagExists( mRequestFriendsName ) ) {
			mRequestFriends = reader.ReadDictionary< string, MessageData.MState >( TagWithId( mRequestFriendsName ) );
		}
		if ( TagExists( mNoticeIDName ) ) {
			mNoticeID = reader.Read< int >( TagWithId( mNoticeIDName ) );
		}
	}

	public override void Write( ES2Writer writer ) {
		writer.Write< string >( FriendIDs, TagWithId( mFriendIDsName ) );
		writer.Write< string >( HelpedFriends, TagWithId( mHelpedFriendsName ) );
		writer.Write< string >( RequestStaminaFacebookIds, TagWithId( mRequestStaminaName ) );
		writer.Write< string >( RequestUnlockFacebookIds, TagWithId( mRequestUnlockName ) );
		writer.Write< string >( SendStaminaFacebookIds, TagWithId( mSendStaminaName ) );
		writer.Write< string, IAPData >( VerityIAPDic, TagWithId( mIAPName ) );
		writer.Write< string, MessageData.MState >( mRequestFriends, TagWithId( mRequestFriendsName ) );
		writer.Write< int >( mNoticeID, TagWithId( mNoticeIDName ) );
	}

	protected override string GetFileName() {
		return SaveName;
	}

	public override void Reset() {
		base.Reset();
		FriendIDs.Clear();
		HelpedFriends.Clear();
		RequestStaminaFacebookIds.Clear();
		RequestUnlockFacebookIds.Clear();
		SendStaminaFacebookIds.Clear();
		VerityIAPDic.Clear();
		mRequestFriends.Clear();
		mNoticeID = 0;
	}

	/// <summary>
	/// Once a day: lives may be asked from and sent to every friend again.
	/// </summary>
	public void UpdatePerDay() {
		RequestStaminaFacebookIds.Clear();
		RequestUnlockFacebookIds.Clear();
		SendStaminaFacebookIds.Clear();
		Save();
	}
	#endregion

	#region Friends
	/// <summary>
	/// Request: this player asked udid; Confirm: udid is now a friend.
	/// </summary>
	public void SetRequestFriends( string udid, MessageData.MState state ) {
		if ( string.IsNullOrEmpty( udid ) ) {
			return;
		}
		mRequestFriends[ udid ] = state;
		if ( state == MessageData.MState.Confirm && !FriendIDs.Contains( udid ) ) {
			FriendIDs.Add( udid );
		}
		Save();
	}

	public void DelFriend( string udid ) {
		if ( string.IsNullOrEmpty( udid ) ) {
			return;
		}
		FriendIDs.Remove( udid );
		mRequestFriends.Remove( udid );
		mFriendInfos.Remove( udid );
		Save();
	}

	/// <summary>
	/// Keeps the profiles the server sent (replacing older ones of the same UDID).
	/// </summary>
	public void SetFriendInfos( List< FriendInfo > friends ) {
		if ( friends == null ) {
			return;
		}
		for ( int i = 0; i < friends.Count; ++i ) {
			if ( friends[ i ] != null && !string.IsNullOrEmpty( friends[ i ].UDID ) ) {
				mFriendInfos[ friends[ i ].UDID ] = friends[ i ];
			}
		}
	}

	public bool TrytoGetFriendInfo( string udid, out FriendInfo info ) {
		info = null;
		return udid != null && mFriendInfos.TryGetValue( udid, out info );
	}

	public void SetFriendScores( string levelId, List< FriendScore > scores ) {
		mFriendScores[ levelId ] = scores ?? new List< FriendScore >();
	}

	public bool TrytoGetFriendScores( string levelId, out List< FriendScore > scores ) {
		scores = null;
		return levelId != null && mFriendScores.TryGetValue( levelId, out scores );
	}

	public void SetWorldScores( string levelId, List< FriendScore > scores ) {
		mWorldScores[ levelId ] = scores ?? new List< FriendScore >();
	}

	public bool TrytoGetWorldScores( string levelId, out List< FriendScore > scores ) {
		scores = null;
		return levelId != null && mWorldScores.TryGetValue( levelId, out scores );
	}
	#endregion

	#region Notice
	/// <summary>
	/// Id of the last notice received; 0 before any.
	/// </summary>
	public int GetNoticeID() {
		return mNoticeID;
	}

	#endregion

	#region IAP
	public void SetIAPData( IAPData data ) {
		if ( data == null || string.IsNullOrEmpty( data.ReceiptID ) ) {
			return;
		}
		VerityIAPDic[ data.ReceiptID ] = data;
		Save();
	}

	/// <summary>
	/// Unknown or empty receipt ids are ignored (a failure may come with no purchase open).
	/// </summary>
	public void SetIAPState( string receipt, IAPData.IAPState state ) {
		IAPData data;
		if ( string.IsNullOrEmpty( receipt ) || !VerityIAPDic.TryGetValue( receipt, out data ) ) {
			return;
		}
		data.State = state;
		Save();
	}

	/// <summary>
	/// End for an unknown receipt.
	/// </summary>
	public IAPData.IAPState GetIAPState( string receipt ) {
		IAPData data;
		if ( string.IsNullOrEmpty( receipt ) || !VerityIAPDic.TryGetValue( receipt, out data ) ) {
			return IAPData.IAPState.End;
		}
		return data.State;
	}

	/// <summary>
	/// True while the purchase is paid but not yet granted (FinishPurchase or BeginVerify).
	/// </summary>
	public bool ReceiptWaiting( string receipt ) {
		IAPData.IAPState state = GetIAPState( receipt );
		return state == IAPData.IAPState.FinishPurchase || state == IAPData.IAPState.BeginVerify;
	}
	#endregion
}
