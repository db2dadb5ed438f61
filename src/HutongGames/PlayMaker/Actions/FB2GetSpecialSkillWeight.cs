/*
 * Scales an athlete's own skill level by the number of entries in the skillUpgrade table. The
 * result is stored as a string at storeJs and, when a variable is bound, also in store.
 */
using UnityEngine;
using DMSimpleJSON;

namespace HutongGames.PlayMaker.Actions
{
	[ActionCategory("FB2")]
	[Tooltip("Character Stat")]
	public class FB2GetSpecialSkillWeight: FsmStateAction
	{
		[RequiredField()] public FsmString athleteJs;
		public FsmString skillKeyJs;
		public FsmString storeJs;
		[UIHint(UIHint.Variable)] public FsmFloat store;
		
		public override void Reset()
		{
			athleteJs = "/DB/play/user/athlete";
			skillKeyJs = "impactBatting";
			storeJs = "/JS/";
			store = new FsmFloat { UseVariable = true };
		}
		
		public override void OnEnter()
		{
			float val = 0;
			JSONClass src = JsonPlaymaker.GetJsonFromKey(athleteJs.Value, Fsm).AsObject;

			string key = JsonPlaymaker.GetStringFromKey(skillKeyJs.Value, Fsm);
			// A missing skills object or skill key leaves the value at 0. Otherwise a level of 3
			// with 6 upgrade entries gives 0.5.
			if( src.ContainsKey("skills") == true &&src["skills"].AsObject.ContainsKey(key) == true)
			{
				val = src["skills"][key].AsFloat / Tables.instance.upgradeJson["skillUpgrade"].Count;
			}
			JsonPlaymaker.SetStringFromKey(Fsm, storeJs.Value, val.ToString());
			if( store.IsNone == false)
			{
				store.Value = val;
			}
			Finish();
		}
	}
}
