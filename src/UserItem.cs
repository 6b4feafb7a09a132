using System.Collections.Generic;

/// <summary>
/// Item counts by item id (gold, diamonds, lives, pieces, coupons, ...), saved under the file name
/// SaveName. UserItemManager edits UserItems directly and saves after each change.
/// </summary>
public class UserItem : UserData {
	public static string SaveName = "UserItem";

	// Ids every player has an entry for, even at 0: gold, diamond, love, magic, stamina, skin coin, crystal.
	private static readonly int[] sDefaultIds = { UserItemManager.goldId, UserItemManager.diamondId, UserItemManager.loveId, UserItemManager.magicId, UserItemManager.staminaId, UserItemManager.skinCoinId, UserItemManager.crystalId };

	public Dictionary< int, int > UserItems = new Dictionary< int, int >();

	protected string mItemsName = "UserItems";

	public UserItem( int id ) : base( id ) {
	}

	public override void Read( ES2Reader reader ) {
		if ( TagExists( mItemsName ) ) {
			UserItems = reader.ReadDictionary< int, int >( TagWithId( mItemsName ) );
		}
		else {
			Reset();
		}
	}

	public override void Write( ES2Writer writer ) {
		writer.Write< int, int >( UserItems, TagWithId( mItemsName ) );
	}

	protected override string GetFileName() {
		return SaveName;
	}

	public override void Reset() {
		base.Reset();
		UserItems.Clear();
		RefreshItems();
	}

	/// <summary>
	/// Adds a zero entry for each default id the save lacks; existing counts are kept.
	/// </summary>
	public void RefreshItems() {
		for ( int i = 0; i < sDefaultIds.Length; ++i ) {
			if ( !UserItems.ContainsKey( sDefaultIds[ i ] ) ) {
				UserItems.Add( sDefaultIds[ i ], 0 );
			}
		}
	}

	/// <summary>
	/// 0 for an id never owned.
	/// </summary>
	public int GetUserItemNumber( int id ) {
		int count;
		return UserItems.TryGetValue( id, out count ) ? count : 0;
	}

	public bool HasEnoughItem( int id, int count ) {
		return GetUserItemNumber( id ) >= count;
	}

	/// <summary>
	/// count may be negative (AddItemWithLimit over the limit); the result never drops below 0.
	/// </summary>
	public void AddItem( int id, int count ) {
		SetItem( id, System.Math.Max( 0, GetUserItemNumber( id ) + count ) );
	}

	/// <summary>
	/// Removes nothing and returns false when fewer than count are owned.
	/// </summary>
	public bool TryRemoveItem( int id, int count ) {
		if ( count < 0 || !HasEnoughItem( id, count ) ) {
			return false;
		}
		SetItem( id, GetUserItemNumber( id ) - count );
		return true;
	}

	public void SetItem( int id, int count ) {
		UserItems[ id ] = count;
	}
}
