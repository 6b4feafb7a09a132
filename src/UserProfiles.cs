/// <summary>
/// Player profile settings sent to the server, saved under the file name SaveName only through
/// UserDataManager.SaveProfiles.
/// </summary>
public class UserProfiles : UserData {
	public static string SaveName = "UserProfiles";

	// Language of the notices the server sends (FetchNoticeCmd.Lang).
	public string Lang = DefaultLang;

	public const string DefaultLang = "English";

	protected string mLangName = "Lang";

	public UserProfiles( int id ) : base( id ) {
	}

	public override void Read( ES2Reader reader ) {
		if ( TagExists( mLangName ) ) {
			Lang = reader.Read< string >( TagWithId( mLangName ) );
		}
	}

	public override void Write( ES2Writer writer ) {
		writer.Write< string >( Lang, TagWithId( mLangName ) );
	}

	protected override string GetFileName() {
		return SaveName;
	}

	public override void Reset() {
		base.Reset();
		Lang = DefaultLang;
	}
}
