/*
 * Sets the tint of a UISprite on the target object to a given colour, once on entry or every frame
 * while everyFrame is set. Repeating the write keeps applying a changing colour variable. A
 * missing object or sprite logs a warning and ends the action.
 */
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
    [ActionCategory("NGUI")]
    [Tooltip("Sets the Text used by the GUIText Component attached to a Game Object.")]

    public class NguiSpriteSetColor : FsmStateAction
    {

        [RequiredField]
        [CheckForComponent(typeof(UISprite))]
        [Tooltip("The GameObject on which there is a UILabel")]
        public FsmOwnerDefault gameObject;

        [RequiredField]
        public FsmColor color;

        [Tooltip("Repeat every frame while the state is active. Useful to change the text over time")]
        public bool everyFrame;

        /// <summary>
        /// Found once in OnEnter; OnUpdate only runs after OnEnter has passed both checks, so it is
        /// set by then.
        /// </summary>
        UISprite uiSprite;

        public override void Reset()
        {
            gameObject = null;
            color = null;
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
            SetColor();

            if (!everyFrame)
                Finish();
        }

        public override void OnUpdate()
        {
            SetColor();
        }

        void SetColor()
        {
            uiSprite.color = color.Value;
        }
    }
}
