/*
 * Builds a display card by merging a player's saved card data with its table entry, formats chosen
 * fields, and stores the result as JSON at storeJs. The string Key2Card works out which saved
 * object and table row a value key names. The three-argument Key2Card merges them and adds stars.
 * CardFormats rewrites listed fields and is shared with FB2Js2CardDisplay. With everyFrame set,
 * the card is rebuilt on every update.
 */
using UnityEngine;
using System.Collections.Generic;
using DMSimpleJSON;

namespace HutongGames.PlayMaker.Actions
{
	[ActionCategory("FB2")]
	public class FB2ID2CardDisplay: FsmStateAction
	{
		public FsmString playerJs;
		public FsmString valueKeyJs;
		/// <summary>
		/// keys and formats are read by the same index, so each key needs a format at that index.
		/// </summary>
		[CompoundArray("FormatList", "Key", "Format")]
		public FsmString[] keys;
		public FsmString[] formats;
		public FsmBool isLvUp;
		public FsmString storeJs;
		public bool everyFrame;
		
		public override void Reset()
		{
			playerJs = "/DB/user";
			valueKeyJs = "athlete";
			storeJs = "/JS/";
			keys = null;
			formats = null;
			everyFrame = false;
			isLvUp = true;
		}


		public override void OnEnter()
		{
			OnUpdate();
			if( everyFrame == false)
				Finish();
		}
		
		public override void OnUpdate()
		{
			JSONNode card = Key2Card(playerJs.Value, valueKeyJs.Value, isLvUp.Value, Fsm);
			// A key that cannot be resolved gives no card, and nothing is stored.
			if( card == null)
				return;
			JSONClass des = card.AsObject;
				
			CardFormats( des, keys, formats);
			JsonPlaymaker.SetJsonFromKey(Fsm, storeJs.Value, des);
		}

		/// <summary>
		/// Rewrites each listed key present on the card with string.Format of its format. A value
		/// that parses as an int is passed as an int, so numeric format specifiers apply to it.
		/// </summary>
		public static void CardFormats(JSONClass des, FsmString[] keys, FsmString[] formats)
		{
			for( int i = 0, count = keys.Length; i < count ; i++)
			{
				string key = keys[i].Value;
				if( des.ContainsKey(key) == false)
				{
					continue;
				}

				int ival = 0;
				string val;
				if( int.TryParse( des[key].Value, out ival) == true)
				{
					val = string.Format( formats[i].Value, ival);
				}
				else
				{
					val = string.Format( formats[i].Value, des[key].Value);
				}
				// For lv on a graded card, the level is checked against a cap: lvMax minus one for
				// a bat, or the count of the grade's upgrade entries for other tables. Example: lv
				// 6 with a cap of 5 and format "LV{0}" gives "LV6", which becomes "MAX6".
				if( key == "lv" && des.ContainsKey("grade") == true)
				{
					string table = des["table"].Value;
					int max = 0;
					if( table == "bat")
					{
						max = Tables.instance.upgradeJson[ "bat"][ des["grade"].Value]["lvMax"].AsInt - 1;
					}
					else
					{
						max = Tables.instance.upgradeJson[table][des["grade"].Value].Count;
					}
					if( ival > max)
					{
						val = val.Replace("LV", "MAX");
					}
				}
				des[key] = val;
			}
		}
		/// <summary>
		/// athlete builds one pitcher card and three reguler cards, catcher and bat each build one
		/// card, and any other key is read as a collection/id path. A path with fewer than two
		/// segments gives null.
		/// </summary>
		public static JSONNode Key2Card( string playerJs, string valueKeyJs, bool IsLvUp, Fsm fsm ) 
		{
			JSONClass playStore = JsonPlaymaker.GetJsonFromKey(playerJs, fsm) as JSONClass;

			JSONClass srcTable = null;
			string valueKey = JsonPlaymaker.GetStringFromKey( valueKeyJs, fsm);
			string table = null;

			JSONClass pitcherS = new JSONClass();
			JSONArray reguler = new JSONArray();
			JSONClass pitcherT = null;
			JSONArray regulerT = new JSONArray();
			JSONNode src = null;
			
			if( valueKey == "athlete")
			{
				// An athlete with an empty string value is read as a structure holding a pitcher
				// id and three reguler ids, each looked up in the player's characters and in the
				// characters table.
				if( playStore["athlete"].Value.Equals(string.Empty))
				{
					pitcherS = playStore["characters"][ (string)playStore["athlete"]["pitcher"] ].AsObject;

					reguler.Add( playStore["characters"][ (string)playStore["athlete"]["reguler"][0] ].AsObject);
					reguler.Add( playStore["characters"][ (string)playStore["athlete"]["reguler"][1] ].AsObject);
					reguler.Add( playStore["characters"][ (string)playStore["athlete"]["reguler"][2] ].AsObject);

					pitcherT = Tables.rootJson["characters"][pitcherS["id"].Value].AsObject;
					table = "character";

					regulerT.Add( Tables.rootJson["characters"][ reguler[0]["id"].Value].AsObject);
					regulerT.Add( Tables.rootJson["characters"][ reguler[1]["id"].Value].AsObject);
					regulerT.Add( Tables.rootJson["characters"][ reguler[2]["id"].Value].AsObject);

					src = new JSONClass();
					src.Add( "pitcher", Key2Card(pitcherS, pitcherT, IsLvUp));
					src["pitcher"]["table"] = table;
					JSONArray JArray = new JSONArray();
					JArray.Add( Key2Card(reguler[0].AsObject, regulerT[0].AsObject, IsLvUp));
					JArray.Add( Key2Card(reguler[1].AsObject, regulerT[1].AsObject, IsLvUp));
					JArray.Add( Key2Card(reguler[2].AsObject, regulerT[2].AsObject, IsLvUp));
					JArray[0]["table"] = table;
					JArray[1]["table"] = table;
					JArray[2]["table"] = table;
					src.Add( "reguler", JArray);

					return src;
				}
				else
				{
					pitcherS = playStore["characters"][ (string)playStore["athlete"] ].AsObject;

					pitcherT = Tables.rootJson["characters"][ (string)pitcherS["id"]].AsObject;
					table = "character";

					// Otherwise athlete is a single character id, and the one card node fills the
					// pitcher and all three reguler slots, so setting table on any slot sets it on
					// that same node.
					JSONNode card = Key2Card(pitcherS, pitcherT, IsLvUp);

					src = new JSONClass();
					src.Add( "pitcher", card);
					src["pitcher"]["table"] = table;
					
					JSONArray JArray = new JSONArray();
					JArray.Add( card);
					JArray.Add( card);
					JArray.Add( card);
					JArray[0]["table"] = table;
					JArray[1]["table"] = table;
					JArray[2]["table"] = table;
					src.Add( "reguler", JArray);

					return src;
				}
			}
			else if( valueKey == "catcher")
			{
				playStore = playStore["catchers"][ (string)playStore["catcher"] ].AsObject;
				srcTable = Tables.rootJson["catchers"][ (string)playStore["id"]].AsObject;
				table = "catcher";

				src = Key2Card(playStore, srcTable, IsLvUp);
				src["table"] = table;
			}
			else if( valueKey == "bat")
			{
				// The bat row comes from the batid of the athlete pitcher's character, and the
				// whole player store is merged with it. An empty batid gives an empty row and five
				// false stars.
				string id = (string)Tables.instance.chaJson[ (string)playStore["characters"][ (string)playStore["athlete"]["pitcher"] ]["id"] ]["batid"];
				srcTable = string.IsNullOrEmpty( id)? new JSONClass(): Tables.rootJson["bats"][ id ].AsObject;
				table = "bat";

				src = Key2Card(playStore, srcTable, IsLvUp);
				src["table"] = table;
			}
			else
			{
				string [] JKeys = valueKey.Split('/');
				if( JKeys.Length <= 1)
					return null;

				// Example: characters/c01 reads the player's characters c01, takes the characters
				// table row for its id, and names the table character by dropping the final
				// letter.
				playStore = playStore[ JKeys[ JKeys.Length-2]][ JKeys[ JKeys.Length-1]].AsObject;
				srcTable = Tables.rootJson[ JKeys[ JKeys.Length-2]][ (string)playStore["id"]].AsObject;
				table = JKeys[ JKeys.Length-2];
				table = table.Substring( 0, table.Length-1);

				src = Key2Card( playStore, srcTable, IsLvUp);
				src["table"] = table;
			}
			return src;
		}

		/// <summary>
		/// Saved keys are copied first and table keys overwrite them, then stat and skills are
		/// rebuilt from both sides. A null src gives a card of table data only.
		/// </summary>
		public static JSONNode Key2Card( JSONClass src, JSONClass srcTable, bool IsLvUp)
		{
			JSONClass des = new JSONClass();
			if( src != null)
			{
				foreach( KeyValuePair<string,JSONNode> it in src.Dict)
				{
					des[it.Key] = it.Value;
				}
			}
			foreach( KeyValuePair<string,JSONNode> it in srcTable.Dict)
			{
				des[it.Key] = it.Value;
			}
			
            if (src != null && src.ContainsKey("stat"))
            {
                des["stat"] = new JSONArray ();
                for (int i = 0; i < 4; i++)
                {
                    des["stat"][i].AsInt = src["stat"][i].AsInt + srcTable["stat"][i].AsInt;
                }
            }

            //追加スキル
            if (src != null && src.ContainsKey("skills"))
            {
                // Table skills are written first and saved skills after, so a skill present in
                // both keeps the saved level.
                des["skills"] = new JSONClass (); // Clear
                foreach (KeyValuePair<string, JSONNode> it in srcTable["skills"].AsObject.Dict)
                {
                    des["skills"][it.Key] = it.Value;
                }
                foreach (KeyValuePair<string, JSONNode> it in src["skills"].AsObject.Dict)
                {
                    des["skills"][it.Key] = it.Value;
                }
            }

            //次のレベルになったら、その値を代入する
            if (IsLvUp == true && des.ContainsKey("lv") == true)
            {
                des["lv"] = (des["lv"].AsInt + 1).ToString();
            }


            //Playmaker で表示データに変換する
            JSONClass star = new JSONClass();
            int grade = srcTable["grade"].AsInt;
            int si;
            // Stars use keys 0 to 4: a grade of 3 sets 0, 1 and 2 to true and 3 and 4 to false,
            // while a grade above 5 adds extra true keys.
            for (si = 0; si < grade; si++)
            {
                star[si.ToString()] = "true";
            }
            for (; si < 5; si++)
            {
                star[si.ToString()] = "false";
            }
            des["stars"] = star;

            if (!des.ContainsKey("attr"))
            {
                des["attr"] = "false";
            }
			return des;
		}
		public override void OnExit()
		{
			JsonPlaymaker.jsonList.Remove(Fsm);
		}
	}
}
