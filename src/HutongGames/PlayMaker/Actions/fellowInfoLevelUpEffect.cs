/*
 * Finds the model under the fellow info popup whose name is the selected fellow's prefab. It plays
 * that model's level-up effect at the model's position, with 21 as the second argument.
 */
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
	[ActionCategory("CartoonDungeon")]
	public class fellowInfoLevelUpEffect : FsmStateAction
	{
        [RequiredField]
        public FsmString jsSelectObj;

        public override void OnEnter()
        {
            DMSimpleJSON.JSONNode json = JsonPlaymaker.GetJsonFromKey(jsSelectObj.Value, this.Fsm);

            GameObject findObj = GameObject.Find(string.Format(@"/fellowInfoPopup/fellowBg/fellowModel/{0}", json["prefab"].Value));
            characterCtrl cc = findObj.GetComponent<characterCtrl>();
            cc._aniMgr.levelUpEffect(cc.transform.position, 21);

            Finish();
		}
	}
}
