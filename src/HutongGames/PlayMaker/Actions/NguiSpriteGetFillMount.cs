/*
 * Reads the fill amount of a UISprite on the target object into a float variable. When a JSON key
 * is given, it also writes the value to that key as a string. OnEnter finds the sprite and warns
 * and finishes if the object or sprite is missing. Otherwise it stores the value once and, with
 * everyFrame set, keeps refreshing it in OnUpdate.
 */
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
    [ActionCategory("NGUI")]
    [Tooltip("Sets the Text used by the GUIText Component attached to a Game Object.")]

    public class NguiSpriteGetFillMount : FsmStateAction
    {

        [RequiredField]
        [CheckForComponent(typeof(UISprite))]
        [Tooltip("The GameObject on which there is a UILabel")]
        public FsmOwnerDefault gameObject;

        public FsmString storeJs;
        [UIHint(UIHint.Variable)]
        public FsmFloat store;

        [Tooltip("Repeat every frame while the state is active. Useful to change the text over time")]
        public bool everyFrame;

        /// <summary>
        /// The sprite cached in OnEnter and reused by each later OnUpdate call.
        /// </summary>
        UISprite uiSprite;

        public override void Reset()
        {
            gameObject = null;
            storeJs = "/JS/";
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
            StoreFillAmount();

            // Leaving the action unfinished keeps OnUpdate running so the stored value tracks the
            // sprite's fill.
            if (!everyFrame)
                Finish();
        }

        public override void OnUpdate()
        {
            StoreFillAmount();
        }

        void StoreFillAmount()
        {
            // A None key skips the JSON write; the float variable is written in either case.
            if (!storeJs.IsNone)
                JsonPlaymaker.SetStringFromKey(Fsm, storeJs.Value, uiSprite.fillAmount.ToString());
        
            store.Value = uiSprite.fillAmount;
        }
    }
}
