/*
 * Fills the children of a GameObject from a JSON node fetched by jsName, pairing each child with
 * the key of the same name. The private Serialize recurses into matching children and hands leaf
 * values to NguiSerialize.SerialzeWiget. It runs once on entry and then finishes.
 */
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
	[ActionCategory("NGUI")]
	[Tooltip("NguiSerializeList.")] 
	public class NguiSerializeArray : FsmStateAction
	{ 
		[RequiredField]
		public FsmGameObject gameObject;

		[RequiredField]
		public FsmString jsName;

		public override void Reset()
		{
			gameObject = null;
			jsName = "/JS/";
		}

		public override void OnEnter()
		{
			DMSimpleJSON.JSONNode json = JsonPlaymaker.GetJsonFromKey(jsName.Value, Fsm);

			if (json == null)
			{
				Finish();
				return;
			}
			foreach (Transform child in gameObject.Value.transform)
			{
				Serialize(child, json[child.name]);
			}
			Finish();
		}

		void Serialize(Transform tm, DMSimpleJSON.JSONNode json)
		{
			if (json == null)
				return;
			// Unlike NguiSerialize, the branch depends on whether the transform has children
			// rather than on the JSON node, and only object nodes are followed.
			if (tm.childCount > 0)
			{
				DMSimpleJSON.JSONClass jsChid = json.AsObject;
				if (jsChid == null)
					return;

				foreach (Transform child in tm)
				{
					if (jsChid.ContainsKey(child.name))
						Serialize(child, jsChid[child.name]);
				}
			}
			else
			{
				NguiSerialize.SerialzeWiget(tm.gameObject, json.Value);
			}

		}
	}
}
