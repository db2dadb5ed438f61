/*
 * Pushes JSON data from the FSM into a hierarchy of NGUI widgets. OnUpdate builds a static
 * key-to-format table from the keys and formatJs arrays and fetches a JSON node by jsName.
 * Serialize then walks the transform tree, matching object keys to child names and array indices
 * to numeric child names. Leaves go to SerialzeWiget, which may format the string, then sets a
 * toggle or active state, a label, a sprite, a texture, a TextMesh or a progress bar. The table is
 * cleared after each pass, so formats apply only during an OnUpdate run.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
	[ActionCategory("NGUI")]
	[Tooltip("NguiSerializeList.")] 
	public class NguiSerialize : FsmStateAction
	{
		[RequiredField]
		public FsmGameObject wiget;

		[RequiredField]
		public FsmString jsName;

		[CompoundArray("FormatList", "Key", "FormatJs")]
		public FsmString[] keys;
		public FsmString[] formatJs;

		public FsmBool setActive;

		public bool everyFrame;

		/// <summary>
		/// Static so the static SerialzeWiget can read it; null means no formatting is applied.
		/// </summary>
		static Dictionary<string, string> keyFormat = null;
		
		public override void Reset()
		{
			wiget = null;
			jsName = "/JS/";
			setActive = false;

			everyFrame = false;
			
			keys = null;
			formatJs = null;
		}

		public void SetFormats()
		{
			int length = keys.Length;
			if (length == 0)
			{
				keyFormat = null;
				return;
			}
			keyFormat = new Dictionary<string, string>();

			// i runs from 0 to length-1. formatJs is indexed alongside keys, and a repeated key
			// keeps the last format.
			for (int i = -1; ++i < length; )
				keyFormat[keys[i].Value] = JsonPlaymaker.GetStringFromKey(formatJs[i].Value, Fsm);
		}

		public override void OnEnter()
		{
			OnUpdate();

			if (!everyFrame)
			{
				this.Finish();
			}
		}

		public override void OnUpdate()
		{
			if (wiget.Value == null) return;

			SetFormats();
			Serialize(wiget.Value.transform,
				JsonPlaymaker.GetJsonFromKey(jsName.Value, Fsm), setActive.Value);

			keyFormat = null;
		}

		public static void Serialize(Transform tm, DMSimpleJSON.JSONNode json, bool setActive)
		{
			
			if (json == null) return;
			if (setActive)
				tm.gameObject.SetActive(true);

			// A node with entries is treated as a container, and each branch below runs only when
			// its cast is non-null. A node with no entries is treated as a leaf value.
			if (json.Count > 0)
			{
				{//children
					DMSimpleJSON.JSONClass jsChid = json.AsObject;
					if (jsChid != null)
					{
						foreach (Transform child in tm)
						{
							if (jsChid.ContainsKey(child.name))
								Serialize(child, jsChid[child.name], setActive);
						}
					}
				}
				{
					DMSimpleJSON.JSONArray jsChid = json.AsArray;
					if (jsChid != null)
					{
						int index;
						foreach (Transform child in tm)
						{
							// Children whose names are not integers are skipped; for example, a
							// child named "2" receives jsChid[2].
							if (!int.TryParse(child.name, out index))
								continue;
							Serialize(child, jsChid[index], setActive);
						}
					}
				}
				
			}
			else
			{
				SerialzeWiget(tm.gameObject, json.Value);
			}
			
		}

		public static void SerialzeWiget(GameObject gameObj, string value)
		{

			if (keyFormat != null && keyFormat.ContainsKey(gameObj.name))
			{
				int iValue;
				// Integers are tried before floats. For example, format "{0:0.0}" with value "5"
				// yields "5.0".
				if (int.TryParse(value, out iValue))
				{
					value = string.Format(keyFormat[gameObj.name], iValue);

				}else
				{
					float fValue;
					if (float.TryParse(value, out fValue))
					{
						value = string.Format(keyFormat[gameObj.name], fValue);
					}
					else
					{
						value = string.Format(keyFormat[gameObj.name], value);
					}
				}
					
			}

			bool isActive = false;
			// A value that parses as a boolean is consumed here. It sets a UIToggle if one exists,
			// otherwise the object's active state, and nothing else is updated.
			if (bool.TryParse(value, out isActive))
			{
				UIToggle ngToggle = gameObj.GetComponent<UIToggle>();
				if (ngToggle != null)
					ngToggle.value = isActive;
				else
					gameObj.SetActive(isActive);
				return;
			}
			
			UIWidget serialzeWiget = gameObj.GetComponent<UIWidget>();
			if (serialzeWiget != null)
			{
				Type type = serialzeWiget.GetType();
				// The comparison is on the exact runtime type, and the method returns once any
				// UIWidget is found, whether or not a branch matched.
				if (type == typeof(UILabel))
				{
					(serialzeWiget as UILabel).text = value;
				}
				else if (type == typeof(UISprite))
				{
					(serialzeWiget as UISprite).spriteName = value;

				}
				else if (type == typeof(UITexture))
				{
					FB2Resources.LoadTexture(value, serialzeWiget as UITexture);
				}
				return;
			}

			TextMesh _3dLabel = gameObj.GetComponent<TextMesh>();
			if (_3dLabel != null)
			{
				_3dLabel.text = value;
				return;
			}

			
			// A progress bar is reached only when there is no UIWidget and no TextMesh, and only
			// if the value parses as a float.
			float floatValue = 0;
			if (float.TryParse(value, out floatValue))
			{
				UIProgressBar progressBar = gameObj.GetComponent<UIProgressBar>();
				if (progressBar != null)
					progressBar.value = floatValue;
			}
			
		}
		


	}
}
