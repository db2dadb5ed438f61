using UnityEngine;
using DMSimpleJSON;
using System.IO;

/// <summary>
/// Local save: the user's part of the data (tables/user) is written to a file under
/// Application.persistentDataPath, which CDTables reads back at the next start.
/// </summary>
public class fileMgr : MonoBehaviour
{
	private static fileMgr _instance;

	public static fileMgr instance
	{
		get {
			if( _instance == null ) {
				new GameObject( "fileMgr", typeof(fileMgr) );
			}
			return _instance;
		}
	}

	void Awake () {
		DMScene.DontDestroyOnScene( this.gameObject );
		_instance = this;
	}

	static string filePath {
		get { return Path.Combine( Application.persistentDataPath, "user.json" ); }
	}

	public void fileSave () {
		JSONNode user = CDTables.instance.GetData( "tables/user" );
		Directory.CreateDirectory( Application.persistentDataPath );
		File.WriteAllText( filePath, user.ToString() );
	}

	/// <summary>
	/// The saved user data, or null when nothing was saved yet.
	/// </summary>
	public JSONNode fileLoad () {
		return File.Exists( filePath ) ? JSON.Parse( File.ReadAllText( filePath ) ) : null;
	}
}
