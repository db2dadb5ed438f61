/*
 * Loads a texture into a UITexture on the target object. The texture's name is read from a JSON
 * key and passed, together with the component, to FB2Resources.LoadTexture. This runs once on
 * entry or, with everyFrame set, again each frame. A missing object or texture component logs a
 * warning and finishes the action.
 */
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
    [ActionCategory("NGUI")]
    [Tooltip("Sets the Text used by the GUIText Component attached to a Game Object.")]

    public class NguiTextureSetTexture : FsmStateAction
    {

        [RequiredField]
        [CheckForComponent(typeof(UITexture))]
        [Tooltip("The GameObject on which there is a UILabel")]
        public FsmOwnerDefault gameObject;

        /// <summary>
        /// A key into JSON data whose string value names the texture to load, rather than the
        /// texture name itself.
        /// </summary>
        [Tooltip("The texture path")]
        public FsmString jsName;

        [Tooltip("Repeat every frame while the state is active. Useful to change the text over time")]
        public bool everyFrame;

        UITexture _tex;
        string oldTex = string.Empty;

        public override void Reset()
        {
            gameObject = null;
             _tex = null;
            jsName = string.Empty;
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
            SetTexture();

            if (!everyFrame)
                Finish();
        }
        /// <summary>
        /// Each frame the key is resolved again and the load is requested again.
        /// </summary>
        public override void OnUpdate()
        {
            SetTexture();
        }

        void SetTexture()
        {
            if (oldTex == jsName.Value)
                return;

            FB2Resources.LoadTexture(JsonPlaymaker.GetStringFromKey(jsName.Value, Fsm), _tex);
        }
    }
}
