/*
 * Tints a UITexture on the target object with a given colour, once on entry or every frame while
 * everyFrame is set. The colour defaults to black after Reset. When the object or the texture
 * component is missing, a warning is logged and the action finishes.
 */
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
    [ActionCategory("NGUI")]
    [Tooltip("Sets the Text used by the GUIText Component attached to a Game Object.")]

    public class NguiTextureSetColor : FsmStateAction
    {

        [RequiredField]
        [CheckForComponent(typeof(UITexture))]
        [Tooltip("The GameObject on which there is a UILabel")]
        public FsmOwnerDefault gameObject;

        [Tooltip("The texture path")]
        public FsmColor color;

        [Tooltip("Repeat every frame while the state is active. Useful to change the text over time")]
        public bool everyFrame;

        /// <summary>
        /// The texture component found in OnEnter and reused by OnUpdate; Reset clears it.
        /// </summary>
        UITexture _tex;

        public override void Reset()
        {
            gameObject = null;
            _tex = null;
            color = Color.black;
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

            _tex = go.GetComponent<UITexture>();
            if (_tex == null)
            {
                LogWarning("no UILabel");
                Finish();
                return;
            }
            SetColor();

            if (!everyFrame)
                Finish();
        }
        /// <summary>
        /// Reapplies the colour each frame, so changes to a colour variable show up while the state
        /// runs.
        /// </summary>
        public override void OnUpdate()
        {
            SetColor();
        }

        void SetColor()
        {
            _tex.color = color.Value;
        }
    }
}
