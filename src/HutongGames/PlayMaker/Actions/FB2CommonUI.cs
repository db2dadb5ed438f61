/*
 * Drives the shared common UI state machine. Each eMethod first copies optional values into that
 * machine's variables and then sends it one UI event. The valiables and setValiables arrays are
 * paired by index, variable name first and value second, and each value is refreshed with
 * UpdateValue before it is read. When waitFadeInOut is set, a fade keeps the action running until
 * OnUpdate sees the fade object's tweener disabled. None sends nothing and never finishes.
 */
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
	[ActionCategory("FB2")]
	[Tooltip("Hit Position Judgment. foul/single/homerun")]
	public class FB2CommonUI: FsmStateAction
	{
		public enum eMethod
		{
			ShowLoadingProgress,
			HideLoadingProgress,
			FadeOut,
			FadeIn,
			LockInput,
			UnlockInput,
			ShortMessage,
			WaitTouch,
			None,
			BackButtonNotify,
			BackButtonNotifyRemove,
		}
		
		public eMethod method;
		[CompoundArray("Valiable List", "Valiable name", "SetJsValiable")] public FsmString[] valiables;
		public FsmVar[] setValiables;
		public FsmBool waitFadeInOut;

		public override void Reset()
		{
			method = eMethod.ShowLoadingProgress;
			valiables = new FsmString[0];
			setValiables = new FsmVar[0];
			waitFadeInOut = false;
		}

		/// <summary>
		/// Returns the PlayMakerFSM of the object held in the global uiCommon variable. The first
		/// time that variable is empty, it loads the Ui/Common/UI_Common resource and marks it
		/// DontDestroyOnLoad, so later scenes reuse the same instance.
		/// </summary>
		public static PlayMakerFSM GetCommonUI()
		{
			FsmGameObject fgo = FsmVariables.GlobalVariables.FindFsmGameObject( "uiCommon");
			
			if( fgo.Value == null)
			{
				fgo.Value = FB2Resources.resource.LoadResource<GameObject>("Ui/Common/UI_Common");
				Object.DontDestroyOnLoad(fgo.Value);
			}
			return fgo.Value.GetComponent<PlayMakerFSM>();
		}

		public override void OnEnter()
		{
			PlayMakerFSM fsmUI = GetCommonUI();

			switch( method)
			{
			case eMethod.ShowLoadingProgress:
				if( valiables.Length > 0)
				{
					setValiables[0].UpdateValue();
					fsmUI.FsmVariables.FindFsmString(valiables[0].Value).Value = setValiables[0].stringValue;
				}
				fsmUI.SendEvent("UI / WAIT ON");
				Finish();
				break;

			case eMethod.HideLoadingProgress:
				if( valiables.Length > 0)
				{
					setValiables[0].UpdateValue();
					// The int is written only when the UI machine has a variable of that name;
					// otherwise the wait is hidden without setting it.
					FsmInt fint = fsmUI.FsmVariables.FindFsmInt( valiables[0].Value);
					if( fint != null)
					{
						fsmUI.FsmVariables.FindFsmInt(valiables[0].Value).Value = setValiables[0].intValue;
					}
				}
				fsmUI.SendEvent("UI / WAIT OFF");
				Finish();
				break;

			case eMethod.FadeOut:
				if( valiables.Length > 0)
				{
					setValiables[0].UpdateValue();
					fsmUI.FsmVariables.FindFsmColor(valiables[0].Value).Value = setValiables[0].colorValue;
				}
				fsmUI.SendEvent("UI / FADE OUT");
				// With waitFadeInOut set, the action stays active so that OnUpdate holds the state
				// until the fade ends.
				if( waitFadeInOut.Value == false)
				{
					Finish();
				}
				break;
				
			case eMethod.FadeIn:
				if( valiables.Length > 0)
				{
					setValiables[0].UpdateValue();
					fsmUI.FsmVariables.FindFsmColor(valiables[0].Value).Value = setValiables[0].colorValue;
				}
				fsmUI.SendEvent("UI / FADE IN");
				if( waitFadeInOut.Value == false)
				{
					Finish();
				}
				break;

			case eMethod.LockInput:
				fsmUI.SendEvent("UI / LockInput");
				Finish();
				break;
			case eMethod.UnlockInput:
				fsmUI.SendEvent("UI / UnlockInput");
				Finish();
				break;

			case eMethod.ShortMessage:
				if( valiables.Length > 0)
				{
					setValiables[0].UpdateValue();
					FsmString fs = fsmUI.FsmVariables.FindFsmString( valiables[0].Value);
					if( fs != null)
					{
						fsmUI.FsmVariables.FindFsmString(valiables[0].Value).Value = setValiables[0].stringValue;
					}
				}
				fsmUI.SendEvent("UI / MSG");
				Finish();
				break;

			case eMethod.WaitTouch:
				// WaitTouch needs two pairs: index 0 sets a GameObject variable and index 1 a
				// string variable, both on the UI machine.
				setValiables[0].UpdateValue();
				fsmUI.FsmVariables.FindFsmGameObject(valiables[0].Value).Value = setValiables[0].gameObjectValue;
				setValiables[1].UpdateValue();
				fsmUI.FsmVariables.FindFsmString(valiables[1].Value).Value = setValiables[1].stringValue;
				fsmUI.SendEvent("UI / TOUCH");
				Finish();
				break;

			case eMethod.BackButtonNotify:
				// Both values are read as strings and registered with UI_Common against this
				// action's owner; BackButtonNotifyRemove removes them by the same owner.
				setValiables[0].UpdateValue();
				setValiables[1].UpdateValue();
				UI_Common.instance.AddNotify(Owner, setValiables[0].stringValue, setValiables[1].stringValue);
				Finish();
				break;
				
			case eMethod.BackButtonNotifyRemove:
				UI_Common.instance.DelNotify(Owner);
				Finish();
				break;
				
			case eMethod.None:
				break;
			}
		}

		public override void OnUpdate()
		{
			// A fade waiting on waitFadeInOut is what keeps the action running into here. None
			// returns early, so that action never finishes by itself.
			if( method == eMethod.None)
				return;
			FsmGameObject fgo = FsmVariables.GlobalVariables.FindFsmGameObject( "uiCommon");
			PlayMakerFSM fsmUI = fgo.Value.GetComponent<PlayMakerFSM>();
			GameObject fade = fsmUI.FsmVariables.FindFsmGameObject( "fade").Value;
			if( fade.GetComponent<UITweener>().enabled == true)
				return;
			Finish();
		}
	}
}
