using UnityEngine;
using DMSimpleJSON;

/// <summary>
/// The game's data store: Tables' path API (GetData/SetData) over the same static rootJson, loaded
/// with Tables' own tables, the game's tables from the data file Resources/DB, the FB2 actions'
/// state from Resources/FB2 and then the user's part (tables/user) from the local save fileMgr
/// wrote, when there is one.
/// </summary>
public class CDTables : Tables
{
	private static CDTables _instance;

	public static new CDTables instance
	{
		get {
			if( _instance == null ) {
				// Awake assigns _instance and loads the data before the getter returns.
				new GameObject( "CDTables", typeof(CDTables) );
			}
			return _instance;
		}
	}

	void Awake () {
		DMScene.DontDestroyOnScene( this.gameObject );
		_instance = this;
		// Tables' own tables first (the FB2 actions' cards and upgrades), as Tables' Awake, which
		// this Awake hides, loads them.
		LoadTables();
		// Each table of the data file replaces the one of the same name; other keys (FB2 tables
		// loaded by Tables) stay.
		ReplaceJson( rootJson, JSON.Parse( Resources.Load<TextAsset>("DB").text ) );
		// The FB2 actions' save and match state (user, league, play/<side>).
		ReplaceJson( rootJson, JSON.Parse( Resources.Load<TextAsset>("FB2").text ) );
		JSONNode user = fileMgr.instance.fileLoad();
		if( user != null ) {
			rootJson["tables"]["user"] = user;
		}
	}
}
