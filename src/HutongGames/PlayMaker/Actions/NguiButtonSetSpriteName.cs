/*
 * Copies four FSM strings into the normal, hover, pressed and disabled sprite names of a UIButton
 * on the target GameObject. OnEnter resolves the target, caches its UIButton and writes the names
 * once. When everyFrame is set, the action stays active and OnUpdate rewrites them each frame, so
 * later changes to the FSM strings keep reaching the button.
 */
using System;
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
	[ActionCategory("NGUI")]
	[Tooltip("Sets the Text used by the GUIText Component attached to a Game Object.")] 

	public class NguiButtonSetSpriteName : FsmStateAction
	{
		[RequiredField]
		[CheckForComponent(typeof(UISprite))]
		[Tooltip("The GameObject on which there is a UILabel")]
		public FsmOwnerDefault gameObject;
		 
		[RequiredField]
		public FsmString normalSpriteName;
		
		public FsmString hoverSpriteName;

		public FsmString pressedSpriteName;

		public FsmString disabledSpriteeName;

		[Tooltip("Repeat every frame while the state is active. Useful to change the text over time")]
		public bool everyFrame;
		
		/// <summary>
		/// Filled in OnEnter and reused by OnUpdate. Each failed lookup in OnEnter ends the action
		/// with Finish instead of continuing.
		/// </summary>
		private UIButton uiButton;

		public override void Reset()
		{
			gameObject = null;
			normalSpriteName = null;
			
		}
		
		public override void OnEnter()
		{
			GameObject go = Fsm.GetOwnerDefaultTarget(gameObject);
			if (go == null)
			{
				LogWarning("no gameObject");
				Finish();
				return;
			}
			uiButton = go.GetComponent<UIButton>();
			
			if(uiButton == null)
			{
				LogWarning("no UILabel");
				Finish();
				return;
			}
			
			SetSpriteNames();
			// Without everyFrame the action ends after this single write. With it, OnUpdate
			// repeats the same copy on every frame.
			if (!everyFrame)
			{
				Finish();
			}
		}
		
		public override void OnUpdate()
		{
			SetSpriteNames();
        }  

        /// <summary>
        /// Assigns all four sprite names. Hover, pressed and disabled are copied even when unset,
        /// so they are always overwritten too.
        /// </summary>
        private void SetSpriteNames()
		{
			uiButton.normalSprite = normalSpriteName.Value;
			uiButton.hoverSprite = hoverSpriteName.Value;
			uiButton.pressedSprite = pressedSpriteName.Value;
			uiButton.disabledSprite = disabledSpriteeName.Value;
		}
    }
}
