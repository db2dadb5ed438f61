/*
 * Resizes a UISprite on the target object to a given width and height, once on entry or every
 * frame while everyFrame is set. Each dimension is applied on its own, so one can change while the
 * other is left as it is. A missing object or sprite logs a warning and finishes.
 */
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
    [ActionCategory("NGUI")]
    [Tooltip("Sets the Text used by the GUIText Component attached to a Game Object.")]

    public class NguiSpriteSetSpriteSize : FsmStateAction
    {

        [RequiredField]
        [CheckForComponent(typeof(UISprite))]
        [Tooltip("The GameObject on which there is a UILabel")]
        public FsmOwnerDefault gameObject;

        [RequiredField]
        public FsmInt spriteWidth;

        [RequiredField]
        public FsmInt spriteHeight;

        [Tooltip("Repeat every frame while the state is active. Useful to change the text over time")]
        public bool everyFrame;

        UISprite uiSprite;

        public override void Reset()
        {
            gameObject = null;

            spriteWidth = null;
            spriteHeight = null;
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
            SetSpriteSize();

            if (!everyFrame)
                Finish();
        }

        public override void OnUpdate()
        {
            SetSpriteSize();
        }

        void SetSpriteSize()
        {
            // Only positive values are applied; zero or a negative number leaves that side
            // unchanged. For example, width 128 with height 0 changes only the width.
            if (spriteWidth.Value > 0)
                uiSprite.width = spriteWidth.Value;

            if (spriteHeight.Value > 0)
                uiSprite.height = spriteHeight.Value;
        }
    }
}
