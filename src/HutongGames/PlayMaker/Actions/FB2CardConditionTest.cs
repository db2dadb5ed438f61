/*
 * Tests player cards against a JSON rule set and sends successEvent on the first match, or
 * failedEvent if nothing matches. Each rule key is resolved to a card by
 * FB2ID2CardDisplay.Key2Card with the level raised by one. Each of the card's fields then lists
 * accepted values, which are compared as strings.
 */
using UnityEngine;
using System.Collections.Generic;
using DMSimpleJSON;

namespace HutongGames.PlayMaker.Actions
{
	[ActionCategory("FB2")]
	public class FB2CardConditionTest: FsmStateAction
	{
		[RequiredField()] public FsmString valueJs;
		[RequiredField()] public FsmString playerJs;
		public FsmEvent successEvent;
		public FsmEvent failedEvent;
		
		public override void Reset()
		{
			valueJs = string.Empty;
			playerJs = "/DB/user";
			successEvent = null;
			failedEvent = null;
		}

		public override void OnEnter()
		{
			JSONNode value = JsonPlaymaker.GetJsonFromKey(valueJs.Value, Fsm);
			
			foreach( KeyValuePair<string,JSONNode> it in value.AsObject.Dict)
			{
				JSONNode card = FB2ID2CardDisplay.Key2Card(playerJs.Value, it.Key, true, Fsm);
				// A card that cannot be resolved is skipped, so it neither passes nor fails the
				// test.
				if( card == null)
					continue;
				foreach( KeyValuePair<string,JSONNode> et in it.Value.AsObject.Dict)
				{
					string keyValue = card[et.Key].Value;
					
					for( int i = 0 ; i < et.Value.Count ; i++)
					{
						if( et.Value[i].Value == keyValue)
						{
							Fsm.Event(successEvent);
							return;
						}
					}
				}
			}
			Fsm.Event(failedEvent);
		}
	}
}
