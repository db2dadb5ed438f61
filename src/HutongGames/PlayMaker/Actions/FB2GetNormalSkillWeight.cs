/*
 * Stores a user or enemy skill level divided by 98, as a string at storeJs and, when a variable is
 * bound, also in store.
 */
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
	[ActionCategory("FB2")]
	[Tooltip("Character Stat")]
	public class FB2GetNormalSkillWeight: FsmStateAction
	{
		public enum Target
		{
			user,
			enemy,
		}

		public Target target;
		[RequiredField()] public FsmString skillKeyJs;
		public FsmString storeJs;
		[UIHint(UIHint.Variable)] public FsmFloat store;
		
		public override void Reset()
		{
			target = Target.user;
			skillKeyJs = "impactBatting";
			storeJs = "/JS/";
			store = new FsmFloat { UseVariable = true };
		}
		
		public override void OnEnter()
		{
			string key = JsonPlaymaker.GetStringFromKey(skillKeyJs.Value, Fsm);

			Play play = target==Target.user? Play.user: Play.enemy;

			// The key is resolved from skillKeyJs first. Example: a skill of 49 gives 0.5, and one
			// of 98 gives 1.
			float val = play.GetSkill(key) / 98f;			// 108-10
			JsonPlaymaker.SetStringFromKey(Fsm, storeJs.Value, val.ToString());
			if( store.IsNone == false)
			{
				store.Value = val;
			}
			Finish();
		}
	}
}
