using DMSimpleJSON;

/// <summary>
/// One side of an FB2 match (user, enemy, hitter, pitcher), read from its node "play/&lt;side&gt;"
/// of the data store: stats by two keys, skills by key.
/// </summary>
public class Play
{
	public static Play user = new Play( "user" );
	public static Play enemy = new Play( "enemy" );
	public static Play hitter = new Play( "hitter" );
	public static Play pitcher = new Play( "pitcher" );

	private string side;

	public Play( string side ) {
		this.side = side;
	}

	JSONNode json {
		get { return Tables.rootJson["play"][side]; }
	}

	public float GetStatValue( string key1, string key2 ) {
		return json["stat"][key1][key2].AsFloat;
	}

	public float GetSkill( string key ) {
		return json["skills"][key].AsFloat;
	}
}
