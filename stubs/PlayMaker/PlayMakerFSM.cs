// Stand-in for PlayMaker: the PlayMakerFSM component, which holds an Fsm on its object and
// updates it every frame.
using HutongGames.PlayMaker;
using UnityEngine;

public class PlayMakerFSM : MonoBehaviour
{
	Fsm fsm;

	public Fsm Fsm
	{
		get
		{
			if (fsm == null)
				fsm = new Fsm { Owner = this };
			return fsm;
		}
	}

	public string FsmName { get { return Fsm.Name; } set { Fsm.Name = value; } }
	public FsmVariables FsmVariables { get { return Fsm.Variables; } }

	public void SendEvent(string eventName)
	{
		Fsm.Event(eventName);
	}

	public static PlayMakerFSM FindFsmOnGameObject(GameObject go, string fsmName)
	{
		if (go == null)
			return null;
		foreach (PlayMakerFSM candidate in go.GetComponents<PlayMakerFSM>())
		{
			if (candidate.FsmName == fsmName)
				return candidate;
		}
		return null;
	}

	void Update()
	{
		Fsm.Update();
	}
}
