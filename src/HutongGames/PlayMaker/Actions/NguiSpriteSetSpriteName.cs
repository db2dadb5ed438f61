/*
 * Switches a UISprite on the target object to the sprite with the given name. It does so once on
 * entry, or again every frame while everyFrame is set, which lets a name variable drive the sprite
 * over time. If the object or sprite cannot be found, a warning is logged and the action finishes.
 */
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
    [ActionCategory("NGUI")]
    [Tooltip("Sets the Text used by the GUIText Component attached to a Game Object.")]

    public class NguiSpriteSetSpriteName : FsmStateAction
    {

        [RequiredField]
        [CheckForComponent(typeof(UISprite))]
        [Tooltip("The GameObject on which there is a UILabel")]
        public FsmOwnerDefault gameObject;

        [RequiredField]
        public FsmString spriteName;

        [Tooltip("Repeat every frame while the state is active. Useful to change the text over time")]
        public bool everyFrame;

        /// <summary>
        /// The sprite shared between OnEnter and the per-frame updates.
        /// </summary>
        UISprite uiSprite;

        public override void Reset()
        {
            gameObject = null;
            spriteName = null;
        }

        public override void OnEnter()
        {
            var go = Fsm.GetOwnerDefaultTarget(gameObject);
            if (go == null)
            {
                LogWarning("no gameObject");
                Finish();
                return;
            }

            uiSprite = go.GetComponent<UISprite>();
            if (uiSprite == null)
            {
                LogWarning("no UILabel");
                Finish();
                return;
            }
            SetSpriteName();

            if (!everyFrame)
                Finish();
        }

        public override void OnUpdate()
        {
            SetSpriteName();
        }

        void SetSpriteName()
        {
            uiSprite.spriteName = spriteName.Value;
        }
    }
}
