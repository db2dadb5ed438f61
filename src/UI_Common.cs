using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// FB2 shared UI: keeps back-button notices; the Back key (Escape) sends the latest one's event to
/// the FSM of that name on its owner.
/// </summary>
public class UI_Common : MonoBehaviour
{
	private static UI_Common _instance;

	public static UI_Common instance
	{
		get {
			if( _instance == null ) {
				new GameObject( "UI_Common", typeof(UI_Common) );
			}
			return _instance;
		}
	}

	class Notify {
		public GameObject owner;
		public string fsmName;
		public string eventName;
	}

	private List<Notify> notifyList = new List<Notify>();

	void Awake () {
		DMScene.DontDestroyOnScene( this.gameObject );
		_instance = this;
	}

	public void AddNotify( GameObject owner, string fsmName, string eventName ) {
		notifyList.Add( new Notify { owner = owner, fsmName = fsmName, eventName = eventName } );
	}

	public void DelNotify( GameObject owner ) {
		notifyList.RemoveAll( n => n.owner == owner );
	}

	void Update () {
		if( notifyList.Count == 0 || !Input.GetKeyDown( KeyCode.Escape ) ) {
			return;
		}
		Notify notify = notifyList[ notifyList.Count - 1 ];
		PlayMakerFSM fsm = PlayMakerFSM.FindFsmOnGameObject( notify.owner, notify.fsmName );
		if( fsm != null ) {
			fsm.SendEvent( notify.eventName );
		}
	}
}
