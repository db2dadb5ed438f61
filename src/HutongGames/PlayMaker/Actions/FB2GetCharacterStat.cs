/*
 * Reads one stat of a Play participant and stores it as a string at storeJs and, when a variable
 * is bound, also in store. The participant is the static Play slot named by target.
 */
using UnityEngine;
using DMSimpleJSON;

namespace HutongGames.PlayMaker.Actions
{
	[ActionCategory("FB2")]
	[Tooltip("Character Stat")]
	public class FB2GetCharacterStat: FsmStateAction
	{
		public enum eTarget
		{
			user,
			enemy,
			hitter,
			pitcher,
		}

		public enum eStat
		{
			power_velocity,
			impact_diameter,
			impact_speed,
			force_decrease,
			pitch_diameter,
		}
		[RequiredField()] public eTarget target;
		[RequiredField()] public eStat stat;
		public FsmString storeJs;
		[UIHint(UIHint.Variable)]public FsmFloat store;
		
		public override void Reset()
		{
			target = eTarget.user;
			stat = eStat.power_velocity;
			storeJs = "/JS/";
			store = null;
		}
		
		public override void OnEnter()
		{
			// Each eStat name splits at its underscore into the two keys GetStatValue takes; for
			// example, power_velocity gives "power" and "velocity".
			string [] statKeys = stat.ToString().Split('_');
			Play play = null;
			switch( target)
			{
			case eTarget.user: play = Play.user; break;
			case eTarget.enemy: play = Play.enemy; break;
			case eTarget.hitter: play = Play.hitter; break;
			case eTarget.pitcher: play = Play.pitcher; break;
			}
			
			float val = play.GetStatValue( statKeys[0], statKeys[1]);

			JsonPlaymaker.SetStringFromKey(Fsm, storeJs.Value, val.ToString());
			if( store.IsNone == false)
			{
				store.Value = val;
			}
			Finish();
		}
		public override void OnExit()
		{
			JsonPlaymaker.jsonList.Remove(Fsm);
		}
	}
}
