/*
 * Places targetObject over spawnObject on screen. It converts the spawn's world position to
 * viewport coordinates with a camera found under the spawn's root, then converts back to world
 * space with a camera found under the target's root.
 */
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
	[ActionCategory("NGUI")]
	[Tooltip("NguiSetEventTarget.")] 
	public class NguiSetSpawnPosition : FsmStateAction
	{
		
		public FsmGameObject targetObject;

		public FsmGameObject spawnObject;

		public override void Reset()
		{
			targetObject = null;
			spawnObject = null;
		}
		
		public override void OnEnter()
		{
			Transform target = targetObject.Value.transform;
			Transform spawn = spawnObject.Value.transform;

			Camera uiCam = target.root.GetComponentInChildren<Camera>();
			Camera camScreen = spawn.root.GetComponentInChildren<Camera>();

			Vector3 scrnPos = camScreen.WorldToViewportPoint(spawn.position);
			Vector3 uiPos = uiCam.ViewportToWorldPoint(scrnPos);
			// The target's own depth is kept, so only x and y change.
			uiPos.z = target.position.z;
			target.position = uiPos;
			Finish();
		}
		

	}
}
