/*
 * Lazily creates one shared manager that, on first access, builds the level, ally and profile save
 * objects for the user id from UserStatusManager. SaveData saves level and ally data, and profiles
 * are saved only through SaveProfiles.
 */
using UnityEngine;
using CitrusFramework;

public class UserDataManager  {
	private static UserDataManager sSelf;
	public UserLevelData LevelDataSave;
	public UserAlly AllySave;
	public UserProfiles ProfilesSave;

	public UserDataManager() {
	}

	public static UserDataManager Instance {
		get {
			if ( sSelf == null ) {
				sSelf = new UserDataManager();
				sSelf.Init();				
			}
			return sSelf;
		}
	}

	protected void Init() {
		int id = UserStatusManager.Instance.GetCurrentUser();
		LevelDataSave = new UserLevelData( id );
		AllySave = new UserAlly( id );
		ProfilesSave = new UserProfiles( id );
	}

	public void SaveData() {
		LevelDataSave.Save();
		AllySave.Save();
	}

	public void SaveProfiles() {
		ProfilesSave.Save();
	}
}
