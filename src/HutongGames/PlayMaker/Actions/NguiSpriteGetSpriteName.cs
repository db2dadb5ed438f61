/*
 * Copies the sprite name of a UISprite on the target object into a string variable, once on entry
 * or every frame while everyFrame is set. If the object or the sprite is missing, it logs a
 * warning and finishes without storing anything.
 */
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
    [ActionCategory("NGUI")]
    [Tooltip("Sets the Text used by the GUIText Component attached to a Game Object.")]

    public class NguiSpriteGetSpriteName : FsmStateAction
    {

        [RequiredField]
        [CheckForComponent(typeof(UISprite))]
        [Tooltip("The GameObject on which there is a UILabel")]
        public FsmOwnerDefault gameObject;

        [UIHint(UIHint.Variable)]
        [RequiredField]
        public FsmString store;

        [Tooltip("Repeat every frame while the state is active. Useful to change the text over time")]
        public bool everyFrame;

        /// <summary>
        /// Cached by OnEnter so OnUpdate reads the same sprite without another component lookup.
        /// </summary>
        UISprite uiSprite;

        public override void Reset()
        {
            gameObject = null;
            store = null;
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
            StoreSpriteName();

            // Leaving the action unfinished keeps OnUpdate running, so the variable follows later
            // sprite changes.
            if (!everyFrame)
                Finish();
        }

        public override void OnUpdate()
        {
            StoreSpriteName();
        }

        void StoreSpriteName()
        {
            store.Value = uiSprite.spriteName;
        }
    }
}
