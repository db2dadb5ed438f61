using DMSimpleJSON;
using HutongGames.PlayMaker;
using System.Collections.Generic;

/// <summary>
/// JSON store for the PlayMaker actions. "/DB/..." keys resolve in CDTables.rootJson as GetData
/// does; "/JS/..." keys in a scratch store per FSM, which jsonList.Remove(fsm) clears. Nodes are
/// returned live, a missing path gives null, and any other key is a literal.
/// </summary>
public class JsonPlaymaker
{
	public static Dictionary<Fsm, JSONNode> jsonList = new Dictionary<Fsm, JSONNode>();

	/// <summary>
	/// The store a key points into and the path inside it; null for a literal, or for a /JS/ key
	/// of an FSM with no store yet unless create is set.
	/// </summary>
	static JSONNode Store( string key, Fsm fsm, bool create, out string path ) {
		path = key.Length > 4 ? key.Substring( 4 ) : string.Empty;
		// Asking for CDTables.instance loads the data on first use.
		if( key.StartsWith( "/DB/" ) && CDTables.instance != null ) {
			return CDTables.rootJson;
		}
		if( key.StartsWith( "/JS/" ) ) {
			JSONNode js;
			if( !jsonList.TryGetValue( fsm, out js ) && create ) {
				js = jsonList[ fsm ] = new JSONClass();
			}
			return js;
		}
		path = null;
		return null;
	}

	public static JSONNode GetJsonFromKey( string key, Fsm fsm ) {
		string path;
		JSONNode store = Store( key, fsm, false, out path );
		return store == null ? null : Tables.GetData( path, store );
	}

	public static string GetStringFromKey( string key, Fsm fsm ) {
		string path;
		JSONNode store = Store( key, fsm, false, out path );
		if( path == null ) {
			return key;
		}
		JSONNode node = store == null ? null : Tables.GetData( path, store );
		return node == null ? string.Empty : node.Value;
	}

	public static void SetStringFromKey( Fsm fsm, string key, string value ) {
		SetJsonFromKey( fsm, key, value );
	}

	/// <summary>
	/// Missing objects along the path are created, as Tables.SetData does.
	/// </summary>
	public static void SetJsonFromKey( Fsm fsm, string key, JSONNode value ) {
		string path;
		JSONNode json = Store( key, fsm, true, out path );
		if( json == null ) {
			return;
		}
		string[] pathes = path.Split( '/' );
		int count = pathes.Length - 1;
		for( int i = -1; ++i < count; ) {
			JSONArray jsonArray = json as JSONArray;
			if( jsonArray != null ) {
				json = jsonArray[ int.Parse( pathes[i] ) ];
			} else {
				if( json.AsObject.ContainsKey( pathes[i] ) == false ) {
					json[ pathes[i] ] = new JSONClass();
				}
				json = json[ pathes[i] ];
			}
		}
		if( json as JSONArray != null ) {
			json[ int.Parse( pathes[count] ) ] = value;
		} else {
			json[ pathes[count] ] = value;
		}
	}
}
