/*
 * Picks the bonus reward key for the league entry at a given index and stores it as a string at
 * storeKeyJs. The entry comes from clearRole once the league's tournamentClear flag is true, and
 * from bonusRole otherwise. An entry with a "where" filter resolves to one randomly chosen
 * matching row of the table its key names. An entry without one stores its key unchanged.
 */
using UnityEngine;
using System.Collections.Generic;
using DMSimpleJSON;

namespace HutongGames.PlayMaker.Actions
{
	[ActionCategory("FB2")]
	public class FB2BonusIndex2Key: FsmStateAction
	{
		public FsmString leagueJs;
		public FsmString indexJs;
		public FsmString storeKeyJs;
		public override void Reset()
		{
			leagueJs = "/DB/league";
			indexJs = "0";
			storeKeyJs = "/JS/key";
		}

		public override void OnEnter()
		{
			int index = DMData.toInt( JsonPlaymaker.GetStringFromKey(indexJs.Value, Fsm));

			JSONClass bonus;
			JSONClass league = JsonPlaymaker.GetJsonFromKey(leagueJs.Value, Fsm).AsObject;

			if( league["tournamentClear"].AsBool == true)
			{
				bonus = league["clearRole"][index].AsObject;
			}
			else
			{
				bonus = league["bonusRole"][index].AsObject;
			}


			if( bonus.ContainsKey("where") == true)
			{
				JSONClass where = bonus["where"].AsObject;
				List<string> slist = new List<string>();
				
				JSONClass table = JsonPlaymaker.GetJsonFromKey(bonus["key"].Value, Fsm).AsObject;
				// Each row of the table is tested against the where object, and the keys of
				// passing rows are collected. Random.Range with int bounds excludes the upper one,
				// so 3 matches give an index of 0, 1 or 2.
				foreach( KeyValuePair<string,JSONNode> it in table.Dict)
				{
					if( Tables.instance.WhereIs(it.Value.AsObject, where) == true)
					{
						slist.Add(it.Key);
					}
				}
				//ランダム
				string rkey = slist.Count == 0 ? string.Empty : bonus["key"].Value+"/"+ slist[ Random.Range(0,slist.Count)];
				
				// Stored key has the form "<table key>/<entry key>", or is empty when no entry matches.
				JsonPlaymaker.SetStringFromKey(Fsm, storeKeyJs.Value, rkey);
			}
			else
			{
				JsonPlaymaker.SetStringFromKey(Fsm, storeKeyJs.Value, bonus["key"].Value);
			}
			
			
			Finish();
		}
		public override void OnExit()
		{
			// Drops this FSM's entry from JsonPlaymaker.jsonList when the state exits.
			JsonPlaymaker.jsonList.Remove(Fsm);
		}
	}
}
