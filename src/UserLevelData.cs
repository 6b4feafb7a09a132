using System.Collections.Generic;

/// <summary>
/// Best stars and score per level, saved under the file name SaveName. Both lists are indexed by
/// level id, so slot 0 is unused; they grow as levels are cleared.
/// </summary>
public class UserLevelData : UserData {
	public static string SaveName = "UserLevelData";

	protected List< int > mStars = new List< int >();
	protected List< int > mScores = new List< int >();

	protected string mStarsName = "LevelStars";
	protected string mScoresName = "LevelScores";

	public UserLevelData( int id ) : base( id ) {
	}

	public override void Read( ES2Reader reader ) {
		if ( TagExists( mStarsName ) ) {
			mStars = reader.ReadList< int >( TagWithId( mStarsName ) );
		}
		else {
			ResetList( mStars );
		}

		if ( TagExists( mScoresName ) ) {
			mScores = reader.ReadList< int >( TagWithId( mScoresName ) );
		}
		else {
			ResetList( mScores );
		}
	}

	public override void Write( ES2Writer writer ) {
		writer.Write< int >( mStars, TagWithId( mStarsName ) );
		writer.Write< int >( mScores, TagWithId( mScoresName ) );
	}

	protected override string GetFileName() {
		return SaveName;
	}

	public override void Reset() {
		base.Reset();
		ResetList( mStars );
		ResetList( mScores );
	}

	// Only the unused slot 0.
	private void ResetList( List< int > list ) {
		list.Clear();
		list.Add( 0 );
	}

	private static void EnsureSlot( List< int > list, int level ) {
		while ( list.Count <= level ) {
			list.Add( 0 );
		}
	}

	private static int GetSlot( List< int > list, int level ) {
		if ( level < 0 || level >= list.Count ) {
			return 0;
		}
		return list[ level ];
	}

	public int GetLevelStarNum( int level ) {
		return GetSlot( mStars, level );
	}

	/// <summary>
	/// Keeps the best: a replay with fewer stars leaves the saved count, so first-time rewards are
	/// not paid twice. Saves at once.
	/// </summary>
	public void SetLevelStarNum( int level, int stars ) {
		if ( level < 0 ) {
			return;
		}
		EnsureSlot( mStars, level );
		if ( stars > mStars[ level ] ) {
			mStars[ level ] = stars;
		}
		Save();
	}

	public int GetLevelScores( int level ) {
		return GetSlot( mScores, level );
	}

	/// <summary>
	/// Keeps the best score. Saves at once.
	/// </summary>
	public void SetLevelScores( int level, int score ) {
		if ( level < 0 ) {
			return;
		}
		EnsureSlot( mScores, level );
		if ( score > mScores[ level ] ) {
			mScores[ level ] = score;
		}
		Save();
	}

	/// <summary>
	/// Total stars of levels from to to, both included.
	/// </summary>
	public int GetLevelStarCount( int from, int to ) {
		int total = 0;
		for ( int i = System.Math.Max( from, 0 ); i <= to && i < mStars.Count; ++i ) {
			total += mStars[ i ];
		}
		return total;
	}

	/// <summary>
	/// The live list, index = level, slot 0 unused.
	/// </summary>
	public List< int > GetLevelScoreList() {
		return mScores;
	}

	/// <summary>
	/// The live list, index = level, slot 0 unused.
	/// </summary>
	public List< int > GetLevelStarNums() {
		return mStars;
	}

	/// <summary>
	/// Replaces the scores with the server's list (same layout as GetLevelScoreList). Not saved
	/// here; the caller saves.
	/// </summary>
	public void SetLevelScoreList( List< JSONObject > list ) {
		SetFromJson( mScores, list );
	}

	/// <summary>
	/// Replaces the stars with the server's list (same layout as GetLevelStarNums). Not saved here.
	/// </summary>
	public void SetLevelStarList( List< JSONObject > list ) {
		SetFromJson( mStars, list );
	}

	private static void SetFromJson( List< int > target, List< JSONObject > list ) {
		if ( list == null ) {
			return;
		}
		target.Clear();
		for ( int i = 0; i < list.Count; ++i ) {
			target.Add( list[ i ] != null ? (int)list[ i ].n : 0 );
		}
		if ( target.Count == 0 ) {
			target.Add( 0 );
		}
	}
}
