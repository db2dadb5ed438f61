/*
 * Builds a display card from a card object or a table id found at valueJs, and stores it as JSON
 * at storeJs. The player types copy the saved card, raise its lv when isLvUp is set, and take the
 * table row for its id. The table types read valueJs as an id into the chosen table. Table fields
 * then overwrite the copy, stats are summed, stars and the table name are added, and
 * FB2ID2CardDisplay.CardFormats formats the listed keys.
 */
using UnityEngine;
using System.Collections.Generic;
using DMSimpleJSON;

namespace HutongGames.PlayMaker.Actions
{
	[ActionCategory("FB2")]
	public class FB2Js2CardDisplay: FsmStateAction
	{
		public enum eCardType
		{
			playerCharacter,
			playerBat,
			playerCatcher,
			tableCharacterID,
			tableCatcherID,
			tableBatID,
		}
		public eCardType cardType;
		public FsmString valueJs;
		[CompoundArray("FormatList", "Key", "Format")]
		public FsmString[] keys;
		public FsmString[] formats;
		public FsmBool isLvUp;
		public FsmString storeJs;
		
		public override void Reset()
		{
			cardType = eCardType.playerCharacter;
			valueJs = "/DB/";
			storeJs = "/JS/";
			keys = null;
			formats = null;
			isLvUp = true;
		}

		public override void OnEnter()
		{
			JSONClass des = new JSONClass();
			JSONClass src = null;
			string cardTable = null;

			JSONClass src2 = JsonPlaymaker.GetJsonFromKey(valueJs.Value, Fsm) as JSONClass;
			// The player card types take effect only when valueJs resolves to an object; the table
			// ID types only when it does not.
			if( src2 != null)
			{
				foreach( KeyValuePair<string,JSONNode> it in src2.Dict)
				{
					des[it.Key] = it.Value;
				}
				//次のレベルになったら、その値を代入する
				if( isLvUp.Value == true && des.ContainsKey("lv") == true)
				{
					des["lv"] = (des["lv"].AsInt + 1).ToString();
				}

				switch( cardType)
				{
				case eCardType.playerCharacter:
					src = Tables.instance.chaJson[ src2["id"].Value].AsObject;
					cardTable = "character";
					break;

				case eCardType.playerBat:
					src = Tables.instance.batJson[ src2["id"].Value].AsObject;
					cardTable = "bat";
					break;
					
				case eCardType.playerCatcher:
					src = Tables.instance.catcherJson[ src2["id"].Value].AsObject;
					cardTable = "catcher";
					break;
				}
			}
			else
			{
				string key = JsonPlaymaker.GetStringFromKey( valueJs.Value, Fsm);
				switch( cardType)
				{
				case eCardType.tableCharacterID:
					src = Tables.instance.chaJson[ key].AsObject;
					cardTable = "character";
					break;
					
				case eCardType.tableBatID:
					src = Tables.instance.batJson[ key].AsObject;
					cardTable = "bat";
					break;
					
				case eCardType.tableCatcherID:
					src = Tables.instance.catcherJson[ key].AsObject;
					cardTable = "catcher";
					break;
				}
			}

			// Table fields overwrite any saved field of the same name, including an lv raised
			// above.
			foreach( KeyValuePair<string,JSONNode> it in src.AsObject.Dict)
			{
				des[it.Key] = it.Value;
			}
			
            if (src2 != null && src2.ContainsKey("stat"))
            {
                des["stat"] = new JSONArray ();
                for (int i = 0; i < 4; i++)
                {
                    // The first four stat entries are summed, saved bonus plus table base.
                    des["stat"][i].AsInt = src2["stat"][i].AsInt + src["stat"][i].AsInt;
                }
            }



            //Playmaker で表示データに変換する
            JSONClass star = new JSONClass();
            // Stars come from the merged grade, in the same five-key layout FB2ID2CardDisplay
            // uses.
            int grade = des["grade"].AsInt;
            int si;
            for (si = 0; si < grade; si++)
            {
                star[si.ToString()] = "true";
            }
            for (; si < 5; si++)
            {
                star[si.ToString()] = "false";
            }
            des["stars"] = star;

            des["table"] = cardTable;
			
			
			FB2ID2CardDisplay.CardFormats( des, keys, formats);
			JsonPlaymaker.SetJsonFromKey(Fsm, storeJs.Value, des);
			Finish();
		}
		
		public override void OnExit()
		{
			JsonPlaymaker.jsonList.Remove(Fsm);
		}
	}
}
