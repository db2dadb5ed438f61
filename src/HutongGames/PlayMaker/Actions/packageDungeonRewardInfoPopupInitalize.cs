/*
 * Fills the reward info popup for the selected package dungeon, one row per stage in the dungeon's
 * stageDataArray. OnEnter reads the selected dungeon from the FSM's selectDungeonInfo, picks the
 * normal or hard stage table by its hardMode flag, and gets the player's current page for that
 * mode from the user table. rewardInit then marks each stage row as done, current or ahead and
 * shows one reward kind for it.
 */
using UnityEngine;
using HutongGames.PlayMaker;
using DMSimpleJSON;

namespace HutongGames.PlayMaker.Actions
{
	[ActionCategory("CartoonDungeon")]
	public class packageDungeonRewardInfoPopupInitalize : FsmStateAction
	{
		public packageDungeonRewardInfoPopupInitalize()
		{
		}

		public override void OnEnter()
		{
			
			JSONNode infoTable = JsonPlaymaker.GetJsonFromKey("/DB/selectDungeonInfo", Fsm);
			
			bool hardMode = infoTable["hardMode"].AsBool;
			
			string name;
			
			if(!hardMode)
			{
				// The same dungeon name goes through a different gameMgr lookup in each mode,
				// giving the FSM key of that mode's stage table.
				name = gameMgr.instance.getNormalDungeonTableName(infoTable["name"].Value);
			}
			else
			{
				name = gameMgr.instance.getHardNormalDungeonTableName(infoTable["name"].Value);
			}
			
			JSONNode dungeonTable = JsonPlaymaker.GetJsonFromKey(name, Fsm);
			
			JSONNode fellowListTable = JsonPlaymaker.GetJsonFromKey("/DB/baseStateFellowList/arrayFellow", Fsm);
			
			string s = "/DB/tables/user/cartoonNormalDungeon/" + infoTable["name"].Value;
			
			// Substring(4) removes "/DB/", so the key is "tables/user/cartoonNormalDungeon/" plus
			// the dungeon name. That one user entry holds both currentPage and hardCurrentPage.
			JSONNode cartoonDungeonInfoTable = CDTables.instance.GetData(s.Substring(4));
			
			int currentPage = 0;
			
			if(hardMode)
			{
				currentPage = cartoonDungeonInfoTable["hardCurrentPage"].AsInt;
			}
			else
			{
				currentPage = cartoonDungeonInfoTable["currentPage"].AsInt;
			}
			
			JSONArray dungeonStageArray = dungeonTable["stageDataArray"].AsArray;
			
			GameObject parentObj = GameObject.Find("packageDungeonRewardInfoPopup/panel/scroll");
			
			for(int i = 0; i < dungeonStageArray.Count; i++)
			{
				// Stage row i is the scroll child named i, so the scroll needs at least as many
				// children as the array has stages.
				Transform stageTr = parentObj.transform.FindChild(i.ToString());
				
				rewardInit(i, currentPage, stageTr, dungeonStageArray[i], fellowListTable);
			}
			
			
			Finish();
		}

		void rewardInit(int index, int currentPage, Transform Tr, JSONNode node, JSONNode jsonFellowTable)
		{
			string temp = stringMgr.instance.getJsonToStringData("zzog");
					
			// Row labels count from 1: index 0 gives "1" followed by the "zzog" string.
			temp = string.Format("{0}{1}",index + 1 , temp);
			
			Transform stageTr = Tr.FindChild("stage");
			
			gameObjectSetMgr.instance.setGameObjectLabel(stageTr, temp);
			
			Transform nowIconTr = Tr.FindChild("nowIcon");
			
			// Stages before currentPage show the complete icon and the stage at currentPage shows
			// the now icon. With currentPage 2, rows 0 and 1 are complete, row 2 is current, and
			// rows 3 onward show neither.
			nowIconTr.gameObject.SetActive(currentPage == index);
			
			temp = stringMgr.instance.getJsonToStringData("rewardComplete");
			
			Transform completeIconTr = Tr.FindChild("completeIcon");
			
			Transform completeTextTr = completeIconTr.FindChild("complete");
			
			gameObjectSetMgr.instance.setGameObjectLabel(completeTextTr, temp);
			
			completeIconTr.gameObject.SetActive(index < currentPage);
			
			Transform payTr = Tr.FindChild("pay");

			Transform fellowTr = Tr.FindChild("fellow");
			
			Transform relicTr = Tr.FindChild("relic");
			
			long takeRelicRatio = node["takeRelicRatio"].AsInt;

			int takeFellowRatio = node["takeFellowRatio"].AsInt;

			int rewardValue = node["rewardValue"].AsInt;
			
			// All three reward views start hidden, and the if-chain shows at most one of them in
			// the order relic, fellow, currency. A stage with both a relic and a fellow ratio
			// shows only the relic.
			payTr.gameObject.SetActive(false);
			fellowTr.gameObject.SetActive(false);
			relicTr.gameObject.SetActive(false);

			if(takeRelicRatio > 0)
			{
				relicTr.gameObject.SetActive(true);
				
				Transform textTr = relicTr.FindChild("text");

				gameObjectSetMgr.instance.setGameObjectLabel(textTr,stringMgr.instance.getJsonToStringData("rewardPackageDunRelic"));
				
			}
			else if(takeFellowRatio > 0)
			{
				fellowTr.gameObject.SetActive(true);
				
				string takeFellowName = node["takeFellowName"].Value;

				Transform label = fellowTr.FindChild("text");
				
				Transform iconTr = fellowTr.FindChild("fellowIcon");
				
				UISprite iconSp = iconTr.GetComponent<UISprite>();
				
				iconSp.spriteName = takeFellowName;
				
				Transform bgforTr = iconTr.transform.FindChild("bg");
				
				UISprite bgforSp = bgforTr.GetComponent<UISprite>();
				
				Transform edgeTr = iconTr.transform.FindChild("edge");
				
				UISprite edgeSp = edgeTr.GetComponent<UISprite>();
				
				int fellowGrade = jsonFellowTable[takeFellowName]["grade"].AsInt;
				
				string fellowName = jsonFellowTable[takeFellowName]["charName"].Value;
				
				fellowName = CDTables.rootJson["language"]["arrayTranslation"][fellowName][globalGameData.getLanguage()].Value;
				
				gameMgr.instance.setCharacterGradeFrameImg(fellowGrade, bgforSp, edgeSp);
				
				
				string gradeText = gameMgr.instance.setCharacterGradeText(null,fellowGrade);
				
				// The shown drop percentage is the ratio minus 10, raised to 1 when that is zero
				// or less: 25 shows 15% and 8 shows 1%.
				float ratio = takeFellowRatio - 10;
				
				if(ratio <= 0)
				{
					ratio = 1;
				}
				
				string textTemp = stringMgr.instance.getJsonToStringData("fellowDropText");
				
				// The text is the grade text and the translated fellow name, three spaces, then
				// the fellowDropText string and the percentage.
				string textTemp2 = string.Format("{0}{1}   {2}{3}%", gradeText,
				                                 fellowName, textTemp, ratio);
				
				gameObjectSetMgr.instance.setGameObjectLabel(label,textTemp2);
				
			}
			else if(rewardValue > 0)
			{
				int rewardType = node["rewardType"].AsInt;

				Transform  rewardTypeTr = payTr.FindChild("rewardIcon");
				
				Transform  rewardTr = payTr.FindChild("reward");

				gameObjectSetMgr.instance.setGameObjectLabel(rewardTr,rewardValue.ToString());
				
				// The icon comes from the stage's rewardType through getPayIcon, the same lookup
				// the result popup uses for its pay rows.
				gameObjectSetMgr.instance.setGameObjectSprite(rewardTypeTr, gameMgr.instance.getPayIcon(rewardType));
				
				payTr.gameObject.SetActive(true);
			}

		}
	}
}
