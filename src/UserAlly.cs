/// <summary>
/// The ally (pet) save, built and saved by UserDataManager. Ally ownership and skins live in
/// UserStatus and UserItem, so this record holds nothing yet; its file is still written on Save.
/// </summary>
public class UserAlly : UserData {
	public static string SaveName = "UserAlly";

	public UserAlly( int id ) : base( id ) {
	}

	protected override string GetFileName() {
		return SaveName;
	}
}
