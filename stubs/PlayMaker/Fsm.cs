// Stand-in for PlayMaker (HutongGames.PlayMaker): the FSM and its actions. FSM graphs are scene data
// and are not written, so an FSM here runs one state: its actions get OnEnter, then OnUpdate each
// frame until they Finish. An event sent to the FSM is recorded (and told to EventGot) and, as the
// graph's transition would, leaves the state (OnExit).
using System;
using System.Collections.Generic;
using UnityEngine;

namespace HutongGames.PlayMaker
{
	public class Fsm
	{
		static Fsm()
		{
			// In Unity the actions and the NGUI scripts share one assembly, so an action names a
			// script type by its bare name (System.Type.GetType("TweenAlpha")). Here the stand-ins
			// are an assembly of their own, so a bare name not found is looked up in it too.
			AppDomain.CurrentDomain.TypeResolve += (sender, e) => typeof(Fsm).Assembly;
		}

		public string Name { get; set; } = "FSM";
		public MonoBehaviour Owner { get; set; }
		public GameObject GameObject { get { return Owner ? Owner.gameObject : null; } }
		public FsmVariables Variables { get; } = new FsmVariables();

		/// <summary>Stand-in hook: the last events this FSM got, oldest first.</summary>
		public readonly List<string> lastEvents = new List<string>();

		/// <summary>Stand-in hook: told of each event an FSM gets, as it arrives (the player prints it).</summary>
		public static Action<Fsm, string> EventGot;

		List<FsmStateAction> actions = new List<FsmStateAction>();
		bool inState;

		/// <summary>Stand-in hook: enters a state made of these actions.</summary>
		public void EnterState(params FsmStateAction[] stateActions)
		{
			ExitState();
			actions = new List<FsmStateAction>(stateActions);
			inState = true;
			foreach (FsmStateAction action in actions)
			{
				action.Fsm = this;
				action.Owner = GameObject;
				action.Finished = false;
			}
			foreach (FsmStateAction action in actions.ToArray())
			{
				if (!inState)
					return;
				action.OnEnter();
			}
		}

		/// <summary>True while the state runs an action that has not finished.</summary>
		public bool IsRunning { get { return inState && actions.Exists(a => !a.Finished); } }

		public void Update()
		{
			foreach (FsmStateAction action in actions.ToArray())
			{
				if (!inState)
					return;
				if (!action.Finished)
					action.OnUpdate();
			}
		}

		void ExitState()
		{
			if (!inState)
				return;
			inState = false;
			foreach (FsmStateAction action in actions)
				action.OnExit();
		}

		public void Event(FsmEvent fsmEvent)
		{
			if (fsmEvent != null)
				Event(fsmEvent.Name);
		}

		public void Event(string fsmEventName)
		{
			if (string.IsNullOrEmpty(fsmEventName))
				return;
			lastEvents.Add(fsmEventName);
			if (EventGot != null)
				EventGot(this, fsmEventName);
			if (lastEvents.Count > 16)
				lastEvents.RemoveAt(0);
			ExitState();
		}

		public GameObject GetOwnerDefaultTarget(FsmOwnerDefault ownerDefault)
		{
			if (ownerDefault == null)
				return null;
			return ownerDefault.OwnerOption == OwnerDefaultOption.UseOwner ? GameObject : ownerDefault.GameObject.Value;
		}
	}

	public abstract class FsmStateAction
	{
		public Fsm Fsm { get; set; }
		public GameObject Owner { get; set; }
		public bool Finished { get; set; }

		public virtual void Reset() { }
		public virtual void OnEnter() { }
		public virtual void OnUpdate() { }
		public virtual void OnExit() { }

		public void Finish()
		{
			Finished = true;
		}

		public void LogWarning(string text)
		{
			Debug.LogWarning(GetType().Name + ": " + text);
		}
	}
}
