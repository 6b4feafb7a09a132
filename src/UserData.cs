using UnityEngine;
using System.IO;

/// <summary>
/// Base of every save record. Each record lives in one Easy Save 2 file under
/// Application.persistentDataPath, named GetFileName() plus "_" and the user id; every tag in it
/// carries the user id as well (TagWithId). The constructor loads: Read when the file exists,
/// otherwise Reset.
/// </summary>
public class UserData {
	protected int mUserId = 0;

	// The reader open during Read, for TagExists.
	private ES2Reader mReader;

	public UserData() : this( 0 ) {
	}

	public UserData( int userId ) {
		mUserId = userId;
		Load();
	}

	public int UserId {
		get {
			return mUserId;
		}
	}

	/// <summary>
	/// Full path of the save file.
	/// </summary>
	public string FilePath {
		get {
			return Path.Combine( Application.persistentDataPath, GetFileName() + "_" + mUserId + ".txt" );
		}
	}

	/// <summary>
	/// A missing or unreadable file starts the record fresh.
	/// </summary>
	protected void Load() {
		string path = FilePath;
		if ( !ES2.Exists( path ) ) {
			Reset();
			return;
		}

		ES2Reader reader = null;
		try {
			reader = ES2Reader.Create( path );
		}
		catch ( System.Exception e ) {
			GameDebug.LogWarning( "Save file unreadable, reset: " + path + " " + e.Message );
			Reset();
			return;
		}

		mReader = reader;
		try {
			Read( reader );
		}
		finally {
			mReader = null;
			reader.Dispose();
		}
	}

	public virtual void Read( ES2Reader reader ) {
	}

	public virtual void Write( ES2Writer writer ) {
	}

	protected virtual string GetFileName() {
		return GetType().Name;
	}

	public virtual void Reset() {
	}

	/// <summary>
	/// Writes the whole record to its file.
	/// </summary>
	public void Save() {
		using ( ES2Writer writer = ES2Writer.Create( FilePath ) ) {
			Write( writer );
			writer.Save();
		}
	}

	/// <summary>
	/// Only meaningful inside Read: whether the file holds the tag for this user.
	/// </summary>
	protected bool TagExists( string tag ) {
		return mReader != null && mReader.TagExists( TagWithId( tag ) );
	}

	protected string TagWithId( string tag ) {
		return tag + mUserId;
	}
}
