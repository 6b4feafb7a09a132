/*
 * Wraps one UserItem store for the current user behind a lazily built singleton, answering count
 * checks and applying adds, capped adds and removals. AddItem and a successful TryRemoveItem call
 * Save straight away, while SetCurrentUserItems and SetAllItems change counts without calling Save
 * here. Capped values go through TryToAddValue, which gets the item id from UserStatusManager and
 * the cap from GameValueManager. TryToExchangeOrAdd routes rewards: plain items are added, and
 * skins or coupons are either stored or turned into a returned sell amount tagged by typeId.
 */
using UnityEngine;
using System.Collections.Generic;
using CitrusFramework;

public class UserItemManager {
	private static UserItemManager sSelf;
	
	private UserItem Items;
	
	public UserItemManager() {
	}
	
	/// <summary>
	/// Created and initialised on first access; Init asks UserStatusManager for the current user,
	/// so that manager must be able to answer by then.
	/// </summary>
	public static UserItemManager Instance {
		get {
			if ( sSelf == null ) {
				sSelf = new UserItemManager();
				sSelf.Init();				
			}
			return sSelf;
		}
	}
	
	protected void Init() {
		Items = new UserItem( UserStatusManager.Instance.GetCurrentUser() );
	}
	
	public void ForceRefresh(){
		Items.RefreshItems();
	}
	
	public void SaveData() {
		Items.Save();
	}
	
	public int GetCount( int id ) {
		return Items.GetUserItemNumber( id );
	}
	
	public bool HasEnoughItem( int id, int count ) {
		return Items.HasEnoughItem( id, count );
	}
	
	/// <summary>
	/// Requires a count above zero for every id; an empty list yields true.
	/// </summary>
	public bool HasAllItems( List< int > ids ) {
		foreach ( int id in ids ) {
			if ( Items.GetUserItemNumber( id ) <= 0 ) {
				return false;
			}
		}
		return true;
	}
	
	// const id
	public const int goldId = 0;
	public const int diamondId = 1;
	public const int loveId = 2;
	public const int magicId = 3;
	public const int staminaId = 4;
	public const int skinCoinId = 5;
	public const int crystalId = 601;

	public Dictionary< int, int > GetCurrentUserItems() {
		return Items.UserItems;
	}	

	/// <summary>
	/// Keys and values go through int.Parse, so a non-numeric entry throws. Stamina entries are
	/// skipped unless bSyncStamina is set.
	/// </summary>
	public void SetCurrentUserItems( Dictionary< string, string > dict, bool bSyncStamina = false ) {
		foreach ( KeyValuePair< string, string > pair in dict ) {
			int id = int.Parse( pair.Key );
			int value = int.Parse( pair.Value );
			if ( !bSyncStamina && id == staminaId )
				continue;
			if ( Items.UserItems.ContainsKey( id ) ) {
				Items.UserItems[ id ] = value;
			}
			else {
				Items.UserItems.Add( id, value );
			}
		}

		{
			// Ids held locally but missing from dict keep their key with a count of zero. A
			// stamina id present in dict is left alone here, but one absent from dict is zeroed
			// even without bSyncStamina.
			List< int > keysToRemove = new List< int >();
			// Keys are collected first because assigning into the dictionary while enumerating it
			// would invalidate the enumerator.
			foreach ( KeyValuePair< int, int > pair in Items.UserItems ) {
				int key = pair.Key;
				if ( !dict.ContainsKey( key.ToString() ) ) {
					keysToRemove.Add( key );
				}
			}
			for ( int i = 0; i < keysToRemove.Count; ++i ) {
				Items.UserItems[ keysToRemove[ i ] ] = 0;
			}
		}
	}

	public void AddItem( int id, int count ) {
		Items.AddItem( id, count );
		Items.Save();
	}

	/// <summary>
	/// Caps the new total at limit: with 3 held, count 5 and limit 5, it adds 2. When the count is
	/// already at or above limit, the amount passed is limit minus the count, which is zero or
	/// negative.
	/// </summary>
	public void AddItemWithLimit( int id, int count, int limit ) {
		var oldCount = GetCount( id );
		AddItem( id, ( oldCount + count ) <= limit ? count : ( limit - oldCount ) );
	}
	
	/// <summary>
	/// Saves only when the removal succeeded.
	/// </summary>
	public bool TryRemoveItem( int id, int count ) {
		bool result = Items.TryRemoveItem( id, count );
		if ( result ) {
			Items.Save();
		}
		return result;
	}

	public bool TryToAddStamina( int count )
	{
		return TryToAddValue( count, UserStatus.StatusType.StaminaTicksUTC, GameValueManager.ValueID.StaminaLimit );
	}

	public bool TryToAddMagic( int count )
	{
		// not ready
		return false;
	}

	/// <summary>
	/// Returns false only when the status type maps to a negative item id. Otherwise it adds up to
	/// the cap and returns true, even if the cap cut the amount to nothing.
	/// </summary>
	public bool TryToAddValue( int count, UserStatus.StatusType type, GameValueManager.ValueID limiteID ){
		var itemID = UserStatusManager.Instance.GetItemIDByType( type );
		if ( itemID < 0 ) {
			return false;
		}
		var limit = GameValueManager.Instance.GetValue( (int)limiteID ).Value;
		AddItemWithLimit( itemID, count, limit );
		return true;
	}

	/// <summary>
	/// Both lists must hold boxed long values, which are narrowed to int; differing lengths log a
	/// warning and change nothing.
	/// </summary>
	public void SetAllItems( List< object > keys, List< object > values ) {
		if ( keys.Count == values.Count ) {
			for ( int i = 0 ; i < keys.Count ; ++i ) {
				Items.SetItem( ( int )( long )keys[ i ], ( int )( long )values[ i ] );
			}
		}
		else {
			GameDebug.LogWarning( "Fetch Items datas error!" );
		}
	}

	public bool HasAllyPiece( int petId, int pieceIndex ){
		var ally = GameSkillManager.Instance.LoadAlly( petId );
		if ( ally != null && pieceIndex < ally.PieceId.Count && HasEnoughItem( ally.PieceId[ pieceIndex ], 1 ) ) {
			return true;
		}
		return false;
	}

	/// <summary>
	/// Each piece goes through HasAllyPiece, which loads the ally again; an ally with no pieces
	/// counts as complete.
	/// </summary>
	public bool HasAllAllyPieces( int petId )	{
		var ally = GameSkillManager.Instance.LoadAlly( petId );
		if ( ally == null ) {
			return false;
		}
		for ( int i = 0; i < ally.PieceId.Count; ++i ) {
			if ( !HasAllyPiece( petId, i ) ) {
				return false;
			}
		}

		return true;
	}

	/// <summary>
	/// Returns an amount paid out instead of the item, with typeId giving its kind. A return of
	/// zero means the item itself was stored.
	/// </summary>
	public int TryToExchangeOrAdd( int itemId, int count, out int typeId )
	{
		var itemData = GameItemManager.Instance.GetItem( itemId );
		if (  itemData.Type != (int)GameItemType.MachineSkin && itemData.Type != (int)GameItemType.MachineSkinCoupon)
		{
			// if target is not skin
			typeId = 0;
			UserItemManager.Instance.AddItem( itemId, count );
			return 0;
		}
		
		var charID = itemData.Value;
		// Nothing is stored here; the whole count is returned at its sell value, with typeId
		// derived from the item type.
		if ( GameSkillManager.Instance.AllyAvailable( charID ) ) {
			// if target skin's ally is owned by player already
			typeId = itemData.Type - 5;
			return itemData.SellValue * count;
		}
		
		var exchangeLimit = GameValueManager.Instance.GetValue(  (int)GameValueManager.ValueID.SkinExchangeLimit ).Value;
		// A new skin is stored and flagged, and all coupons held for that character are removed
		// and returned at the coupon's sell value; for example, 4 coupons selling at 10 give 40.
		if ( itemData.Type == (int)GameItemType.MachineSkin )
		{
			UserItemManager.Instance.AddItem( itemId, count );

			UserStatusManager.Instance.SetHaveNewSkin( 1 );
			// if this is first time to get the skin, auto-change coupon to skin coin 
			var SkinData = GameSkillManager.Instance.LoadAlly( charID );
			var couponData = GameItemManager.Instance.GetItem( SkinData.CouponId );
			typeId = 2;
			var couponCount = UserItemManager.Instance.GetCount( SkinData.CouponId );
			// the coupons must be exchanged to skinCoin if owning one skin
			UserItemManager.Instance.TryRemoveItem( SkinData.CouponId, couponCount );
			CitrusEventManager.instance.Raise<SkinCollectEvent>( new SkinCollectEvent( charID ));
			return couponCount * couponData.SellValue;
		}
		
		if ( itemData.Type == (int)GameItemType.MachineSkinCoupon ) {
			// this is coupon
			if ( UserItemManager.Instance.GetCount( itemId ) + count >= exchangeLimit )
			{
				// Coupons are topped up to exchangeLimit, and the excess is returned: with a limit
				// of 10, 7 held and 5 received, 3 are added and 2 times SellValue is returned.
				// With 10 already held, nothing is added and no event is raised.
				typeId = 3;
				var hasTickets = UserItemManager.Instance.GetCount( itemId );
				var removetickets = hasTickets + count - exchangeLimit;
				var addMoreTickets = exchangeLimit - hasTickets;
				if ( addMoreTickets > 0 )
				{
					UserItemManager.Instance.AddItem( itemId, addMoreTickets );
					CitrusEventManager.instance.Raise<SkinCollectEvent>( new SkinCollectEvent( charID ));
				}
				return itemData.SellValue * removetickets;
			}
		}

		// Only coupons that stay below the limit reach this point; they are stored and the collect
		// event is raised.
		typeId = 0;
		UserItemManager.Instance.AddItem( itemId, count );
		CitrusEventManager.instance.Raise<SkinCollectEvent>( new SkinCollectEvent( charID ));
		return 0;
	}
}
