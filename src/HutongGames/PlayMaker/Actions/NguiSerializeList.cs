/*
 * Assigns a string fetched by JS name to each listed widget through NguiSerialize.SerialzeWiget,
 * once on entry.
 */
using System.Collections.Generic;
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
	[ActionCategory("NGUI")]
	[Tooltip("NguiSerializeList.")] 
	public class NguiSerializeList : FsmStateAction
	{
		[CompoundArray("Serialize List", "Ngui Wiget", "JS Name")]
		public FsmGameObject[] wigets;
		public FsmString[] jsNames;
		
		
		public override void Reset()
		{
			wigets = new FsmGameObject[1];
			jsNames = new FsmString[1];
		}

		public override void OnEnter()
		{
			int length = wigets.Length;

			for (int i = -1; ++i < length; )
			{
				// Pairs with a null GameObject or a null name are skipped. jsNames is indexed by
				// the same i, so it needs at least as many entries as wigets.
				if (wigets[i].Value == null 
					|| jsNames[i].Value == null)
					continue;
				NguiSerialize.SerialzeWiget(wigets[i].Value, JsonPlaymaker.GetStringFromKey(jsNames[i].Value, Fsm));
			}
			Finish();
		}

	}
}
