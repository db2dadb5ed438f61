using UnityEngine;
using DMSimpleJSON;

/// <summary>
/// Resource access of the FB2 framework (Tables, SoundList, FB2 PlayMaker actions): assets named
/// by their project path ("Assets/Common/Tables/etc.json") through assetMng, and prefabs by
/// Resources path through resource.
/// </summary>
public class FB2Resources
{
	private static DMAssetManager _assetMng;
	private static DMResourceManager _resource;

	public static DMAssetManager assetMng {
		get {
			if( _assetMng == null ) {
				_assetMng = new DMAssetManager();
			}
			return _assetMng;
		}
	}

	public static DMResourceManager resource {
		get {
			if( _resource == null ) {
				_resource = new DMResourceManager();
			}
			return _resource;
		}
	}

	public static void LoadTexture( string path, UITexture texture ) {
		texture.mainTexture = assetMng.LoadAsset<Texture>( path );
	}
}

/// <summary>
/// Loads an asset by its project path from the game's Resources ("Assets/Common/x.json" is
/// Resources/Assets/Common/x); a string asset is the text of a text file, null when there is none.
/// </summary>
public class DMAssetManager
{
	public static string language_code;

	public T LoadAsset<T>( string path ) {
		string resourcePath = System.IO.Path.ChangeExtension( path, null );
		object asset;
		if( typeof(T) == typeof(string) ) {
			TextAsset text = Resources.Load<TextAsset>( resourcePath );
			asset = text == null ? null : text.text;
		} else if( typeof(T) == typeof(DMAssetObject) ) {
			asset = new DMAssetObject( Resources.Load( resourcePath ) );
		} else {
			asset = Resources.Load( resourcePath, typeof(T) );
		}
		return (T)asset;
	}
}

/// <summary>
/// A loaded prefab asset, instantiated on demand.
/// </summary>
public class DMAssetObject
{
	private Object asset;

	public DMAssetObject( Object asset ) {
		this.asset = asset;
	}

	public GameObject Instantiate() {
		return (GameObject)Object.Instantiate( asset );
	}
}

/// <summary>
/// Instantiates a resource from the game's Resources.
/// </summary>
public class DMResourceManager
{
	public T LoadResource<T>( string path ) where T : Object {
		return (T)Object.Instantiate( Resources.Load( path, typeof(T) ) );
	}
}

/// <summary>
/// Language settings of the FB2 framework, set when Tables loads.
/// </summary>
public class DMObject
{
	public static string langCode;
	public static JSONClass langPath;
}
