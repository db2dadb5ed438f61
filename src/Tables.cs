/*
 * Loads the game's JSON tables into the static rootJson tree and offers path-based reads, writes
 * and level lookups on it. Awake picks a quality level, keeps the object across scenes and calls
 * LoadTables. LoadTables fills rootJson in a fixed order: etc, then a language chosen from it,
 * then strings and a replacement dictionary, then each data table. Several of these steps have
 * file fallbacks. GetData and SetData walk slash-separated paths through objects and arrays. The
 * experience helpers treat a table as ordered thresholds.
 */
using UnityEngine;
using DMSimpleJSON;
using System.Collections.Generic;

public class Tables : MonoBehaviour
{
	private static Tables _instance;

    [HideInInspector]
	public JSONNode chaJson;

    [HideInInspector]
	public JSONNode batJson;

    [HideInInspector]
    public JSONNode catcherJson;

    [HideInInspector]
	public JSONNode skillJson;

    [HideInInspector]
	public JSONNode statJson;

    [HideInInspector]
	public JSONNode upgradeJson;

    [HideInInspector]
	public JSONNode friendInfoJson;

    [HideInInspector]
    public static JSONClass rootJson = new JSONClass();

	/// <summary>
	/// Adding Tables to a new GameObject runs Awake at once. That sets _instance and loads all
	/// tables before the getter returns.
	/// </summary>
	public static Tables instance
	{
		get {
			if( _instance == null ) {
				GameObject contObj = new GameObject( "Tables", new System.Type[]{ typeof(Tables) } );
				_instance = contObj.GetComponent<Tables>();
            }
			return _instance;
		}
	}
	
	void Awake () {
        string[] qualityNames = QualitySettings.names;
        string qualityName = "FB2Low";
		// Memory above this size selects the Normal quality name. If no quality name matches, the
		// current level stays.
		if( SystemInfo.systemMemorySize > 2548 ) {
			qualityName = "FB2Normal";
		}
        for(int i = -1; ++i < qualityNames.Length; ) {
			if( qualityNames[i] != qualityName ) {
				continue;
			}
			QualitySettings.SetQualityLevel( i, true );
            break;
        }

		DMScene.DontDestroyOnScene( this.gameObject );
		_instance = this;
        LoadTables();
	}

    /** @fn public void LoadTables()
        @brief 파일 로딩. json, str, lang 등의 파일을 로딩하고, 관련 json을 만듬
     */
	public void LoadTables() {
		DMSimpleJSON.JSON.ReplaceDic = null;

		JSONNode etc = null;
		// A missing or unparsable asset is swallowed, and etc then comes from Resources.
		try	{
			etc = JSON.Parse( FB2Resources.assetMng.LoadAsset<string>("Assets/Common/Tables/etc.json") );
		} catch( System.Exception ){}
		rootJson[ "etc" ] = etc == null ? JSONNode.Parse(Resources.Load<TextAsset>("etc").text) : etc;
        
		// 언어 설정
		string lang = (string)rootJson["platform"]["language"];
		if( (rootJson["etc"]["translation"].AsObject.Count > 0 && rootJson["etc"]["translation"].AsObject.ContainsKey( lang ))
		   || lang == "ko"
		  ) {
			DMAssetManager.language_code = rootJson["etc"]["translation"][lang].Value;
		} else {
			DMAssetManager.language_code = rootJson["etc"]["translation"]["default"].Value;
		}

		// 문자열 json
		JSONNode str = null;
		try	{
			str = JSONNode.Parse( FB2Resources.assetMng.LoadAsset<string>("Assets/Common/Tables/str.json") );
		} catch( System.Exception ) {}
		// Without str.json, the Resources string file for the language code is used and the method
		// returns here. None of the later tables are loaded in that case.
		if( str == null ) {
			rootJson["str"] = JSONNode.Parse(Resources.Load<TextAsset>("str"+DMAssetManager.language_code).text);
			return;
		} else {
			rootJson["str"] = str;
			if(!string.IsNullOrEmpty(DMAssetManager.language_code) )
			{
				// Each key of the language file maps to its text in JSON.ReplaceDic. This is only
				// set when the file parses to a non-null node.
				JSONNode otherStr = JSONNode.Parse( FB2Resources.assetMng.LoadAsset<string>("Assets/Common/Tables/lang"+DMAssetManager.language_code+".json") );
				if( otherStr != null ) {
					JSON.ReplaceDic = new Dictionary<string, string>();
					foreach( KeyValuePair<string,JSONNode> keyValue in otherStr.AsObject.Dict ) {
						JSON.ReplaceDic[ keyValue.Key ] = keyValue.Value.Value;
					}				
				}
			}
		}
		
        chaJson = JSON.Parse( FB2Resources.assetMng.LoadAsset<string>("Assets/Common/Tables/characters.json") );
		batJson = JSON.Parse( FB2Resources.assetMng.LoadAsset<string>("Assets/Common/Tables/bats.json") );
		skillJson = JSON.Parse( FB2Resources.assetMng.LoadAsset<string>("Assets/Common/Tables/skills.json") );
		statJson = JSON.Parse( FB2Resources.assetMng.LoadAsset<string>("Assets/Common/Tables/stat.json") );
		catcherJson = JSON.Parse( FB2Resources.assetMng.LoadAsset<string>("Assets/Common/Tables/catchers.json") );
		upgradeJson = JSON.Parse( FB2Resources.assetMng.LoadAsset<string>("Assets/Common/Tables/upgrade.json") );
		friendInfoJson = JSON.Parse( FB2Resources.assetMng.LoadAsset<string>("Assets/Common/Tables/friendInfo.json") );

		rootJson["characters"] = chaJson;
        rootJson["bats"] = batJson;
		rootJson["skills"] = skillJson;
        rootJson["stat"] = statJson;
        rootJson["catchers"] = catcherJson;
		rootJson["friendInfo"] = friendInfoJson;
		

		rootJson["item"] = JSON.Parse( FB2Resources.assetMng.LoadAsset<string>("Assets/Common/Tables/item.json") );
		
		string market = rootJson["platform"]["market"].Value;
		JSONNode shopJson = null;
		// An empty market or aos loads shop.json. Any other market tries shop_ plus its name and
		// falls back to shop.json on null. For example, market ios tries shop_ios.json first.
		if( string.IsNullOrEmpty(market) || market == "aos" )
		{
			shopJson = JSON.Parse( FB2Resources.assetMng.LoadAsset<string>("Assets/Common/Tables/shop.json") );
		} else {
			shopJson = JSON.Parse( FB2Resources.assetMng.LoadAsset<string>("Assets/Common/Tables/shop_"+market+".json") );
		}
		if( shopJson == null ) {
			shopJson = JSON.Parse( FB2Resources.assetMng.LoadAsset<string>("Assets/Common/Tables/shop.json") );
		}
		rootJson["shop"] = shopJson;


        rootJson["upgrade"] = upgradeJson;
		rootJson["trait"] = JSON.Parse( FB2Resources.assetMng.LoadAsset<string>("Assets/Common/Tables/trait.json") );
		// actionset_02 와 동일이 때문에 제거
		rootJson["trait"].Remove( "buy07" );

		rootJson["random"] = JSON.Parse( FB2Resources.assetMng.LoadAsset<string>("Assets/Common/Tables/random.json") );
		rootJson["episode"] = JSON.Parse( FB2Resources.assetMng.LoadAsset<string>("Assets/Common/Tables/episode.json") );
		// 딕셔너리 목록
		rootJson["cardDic"] = JSON.Parse( FB2Resources.assetMng.LoadAsset<string>("Assets/Common/Tables/cardDic.json") );
		
		rootJson["batDic"] = JSON.Parse( FB2Resources.assetMng.LoadAsset<string>("Assets/Common/Tables/batDic.json") );
		
		rootJson["catcherDic"] = JSON.Parse( FB2Resources.assetMng.LoadAsset<string>("Assets/Common/Tables/catcherDic.json") );

		rootJson["timeQuest"] = JSON.Parse( FB2Resources.assetMng.LoadAsset<string>("Assets/Common/Tables/timeQuest.json") );

		rootJson["boxes"] = JSON.Parse( FB2Resources.assetMng.LoadAsset<string>("Assets/Common/Tables/boxes.json") );

		rootJson["leagueInfo"] = JSON.Parse( FB2Resources.assetMng.LoadAsset<string>("Assets/Common/Tables/leagueInfo.json") );

		DMObject.langCode = lang;
		DMObject.langPath = JSON.Parse( FB2Resources.assetMng.LoadAsset<string>("Assets/Common/Tables/lang_font.json") ) as JSONClass;




		
		JSONClass international = (JSONClass)JSON.Parse( FB2Resources.assetMng.LoadAsset<string>("Assets/Common/Tables/international.json") );
		JSONClass leagues = (JSONClass)JSON.Parse( FB2Resources.assetMng.LoadAsset<string>("Assets/Common/Tables/leagues.json") );
		if( international != null && leagues != null ) {
			// The pro value and the numbered keys of each entry are replaced by the matching
			// league node. Keys are tried from 0 while below Count minus 2, so an entry with 5
			// children checks keys 0, 1 and 2.
			foreach( JSONNode node in international.Childs ) {
				node["pro"] = leagues[node["pro"].Value];
				int count = node.Count;
				for(int i = -1; ++i < count-2; ) {
					string key = i.ToString();
					if( node.AsObject.ContainsKey(key) ) {
						node[key] = leagues[node[key].Value];
					}
				}
			}
		}
		rootJson["international"] = international;

	}

	public enum eSkillType {
		pitching, battingSpecial, pitchingSpecial
	}

	public JSONNode GetSkill( string name, eSkillType type ) {
		string skillType = type.ToString();
		if( skillJson[skillType].AsObject.ContainsKey( name ) ) {
			return skillJson[skillType][name];
		}
		return null;
	}

	public JSONNode GetSkill( string name, string typeStr ) {
		if( skillJson[typeStr].AsObject.ContainsKey( name ) ) {
			return skillJson[typeStr][name];
		}
		return null;
	}

	public JSONNode GetSkill( string name ) {
		// Searches every skill group in order and returns the first match. A name used in two
		// groups resolves to the earlier group.
		foreach( JSONNode node in skillJson.Childs ) {
			if( node.AsObject.ContainsKey(name) ) {
				return node[name];
			}
		}
		return null;
	}

	public JSONNode GetData(string path ) {
        return GetData(path, rootJson);
	}

    /// <summary>
    /// Each segment indexes an array by number or an object by key. A missing key, or a value node
    /// before the path ends, gives null. For example, a/0/b reads key a, then index 0 of that
    /// array, then key b.
    /// </summary>
    public static JSONNode GetData(string path, JSONNode json) {
        string[] pathes = path.Split('/');
		for(int i = -1; ++i < pathes.Length; ) {
			if(json == null) return null;
			System.Type nodeType = json.GetType();
			if(nodeType == typeof(JSONArray) ) { 
				json = json.AsArray[int.Parse(pathes[i])];
			} else if(nodeType == typeof(JSONClass) && json.AsObject.ContainsKey(pathes[i])) {
				json = json[pathes[i]];
			} else {
				return null;
			}
		}
		return json;
    }

	public void SetData(string path, string value ) {
        SetData(rootJson, path, value);
    }

    /// <summary>
    /// Walks all but the last segment and creates empty objects for missing keys, but not for array
    /// entries. The last segment stores the string, as an index when the parent is an array.
    /// </summary>
    public static void SetData(JSONNode json, string path, string value ) {
        string[] pathes = path.Split('/');
		int count = pathes.Length-1;
		for(int i = -1; ++i < count; ) {
			string part = pathes[i];
            JSONArray jsonArray = json as JSONArray;
            if (jsonArray != null) {
                json = jsonArray[int.Parse(part)];
            } else {
                if(json.AsObject.ContainsKey(part) == false) {
                    json[part] = new JSONClass();
                }
                json = json[part];
            }
		}
        if (json as JSONArray != null) {
            json[int.Parse(pathes[count])] = value;
        } else {
            json[pathes[count]] = value;
        }
	}

    public void SetData(string path, JSONNode value) {
        JSONNode json = rootJson;
        string[] pathes = path.Split('/');
		int count = pathes.Length-1;
		for(int i = -1; ++i < count; ) {
			string part = pathes[i];
            JSONArray jsonArray = json as JSONArray;
            if (jsonArray != null) {
                json = jsonArray[int.Parse(part)];
            } else {
                if(json.AsObject.ContainsKey(part) == false) {
                    json[part] = new JSONClass();
                }
                json = json[part];
            }
		}
        if (json as JSONArray != null) {
            json[int.Parse(pathes[count])] = value;
        } else {
            json[pathes[count]] = value;
        }
	}

	/// <summary>
	/// Copies each top-level key of src onto des and overwrites existing keys. Nested objects are
	/// assigned, not merged.
	/// </summary>
	public static void ReplaceJson(JSONNode des, JSONNode src) {
		foreach(KeyValuePair<string,JSONNode> keyValue in src.AsObject.Dict) {
			des[keyValue.Key] = keyValue.Value;
		}
	}


	/// <summary>
	/// Keys 0, 1, ... hold cumulative thresholds, and the level is the first index whose value
	/// exceeds exp. For example, thresholds 100 and 250 give level 0 for exp 50, level 1 for 100,
	/// and level 2 (Count) for 300.
	/// </summary>
	public static int GetLv(JSONClass expTable, int exp ) {
		int count = expTable.Count;
		for(int i = -1; ++i < count; ) {
			if(exp < expTable[i.ToString()].AsInt ) {
				return i;
			}
		}
		return count;
	}

	/// <summary>
	/// Here keys are level numbers, compared as integers. The result is the value of the entry
	/// before the first key above lv. It is 0 below the first key, and the last value past the end.
	/// For example, keys 1, 5 and 10 with lv 6 return the value at key 5.
	/// </summary>
	public static int GetExp(JSONClass expTable, int lv ) {
		int count = expTable.Count;
		for(int i = -1; ++i < count; ) {
			if(lv < int.Parse( expTable.GetKey( i ) ) ) {
				return i==0 ? 0 : expTable[i-1].AsInt;
			}
		}
		return expTable[count-1].AsInt;
	}

	public static JSONNode GetExpNode(JSONClass expTable, int lv ) {
		int count = expTable.Count;
		for(int i = -1; ++i < count; ) {
			if(lv < int.Parse( expTable.GetKey( i ) ) ) {
				return i==0 ? null : expTable[i-1];
			}
		}
		return expTable[count-1];
	}

	public static int GetRemainderExp(JSONClass expTable, int exp) {
		int lv = GetLv(expTable, exp );
		// Experience beyond the current level's threshold. For example, thresholds 100 and 250
		// with exp 180 give level 1 and 80.
		return lv == 0 ? 0 : exp - expTable[(lv-1).ToString()].AsInt;
	}

	/// <summary>
	/// Progress through the current level, from 0 to 1, and 1 at the top level. For example,
	/// thresholds 100 and 250 with exp 180 give (180-100)/(250-100), about 0.53.
	/// </summary>
	public static float GetRemainderRatio(JSONClass expTable, int exp ) {
		int lv = GetLv(expTable, exp );
		float lastExp;
		if(lv == 0) {
			return exp / expTable[lv.ToString()].AsFloat;
		} else if(lv == expTable.Count) {
			return 1;
		}
		lastExp = expTable[(lv-1).ToString()].AsFloat;
		return (exp - lastExp) / (expTable[lv.ToString()].AsFloat-lastExp);
	}



	
	/// <summary>
	/// True only if, for every key in where, des's value at that key equals one of the listed
	/// values. An empty where gives true.
	/// </summary>
	public bool WhereIs(JSONClass des, JSONClass where) {
		foreach(KeyValuePair<string,JSONNode> whereNode in where.Dict) {
			bool isWhereIs = false;
			string str = des[whereNode.Key].Value;
			foreach(JSONNode check in whereNode.Value.Childs) {
				if(str == check.Value) {
					isWhereIs = true;
					break;
				}
			}
			if(!isWhereIs) {
				return false;
			}
		}
		return true;
	}
}
