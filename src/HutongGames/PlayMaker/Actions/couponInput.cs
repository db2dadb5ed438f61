/*
 * Reads the text of the coupon input label under the option popup and sends it to the network
 * manager as a coupon confirmation request, then finishes.
 */
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
	[ActionCategory("CartoonDungeon")]
	public class couponInput : FsmStateAction
    {
        public override void OnEnter()
        {
            GameObject optionPopup = GameObject.Find("optionPopup");
            Transform findObj = optionPopup.transform.FindChild("info/coupon/textInput/Input/Label");
            UILabel label = findObj.GetComponent<UILabel>();
            CDnetworkMgr.instance.requsetConfirmCoupon(label.text);

        	Finish();
		}
	}
}
