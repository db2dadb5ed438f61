/*
 * Fills the package dungeon result popup from what dungeonManager collected during the run: one
 * icon per taken fellow, up to two relic rows, and one row per non-zero currency amount. Fellow
 * grades come from the baseStateFellowList table on the FSM, relic names and icons from CDTables
 * relicInfo, and relic levels from the user's relic table. All of this work, including Finish,
 * happens only when a GameObject named packageDungeonResultPopup is found.
 */
using UnityEngine;
using HutongGames.PlayMaker;
using DMSimpleJSON;
namespace HutongGames.PlayMaker.Actions
{
	[ActionCategory("CartoonDungeon")]
	public class packageDungeonResultPopup : FsmStateAction
	{
		public packageDungeonResultPopup()
		{
		}

		public override void Reset()
		{

		}

		public override void OnEnter()
		{
			JSONNode fellowListTable = JsonPlaymaker.GetJsonFromKey("/DB/baseStateFellowList/arrayFellow", Fsm);

			GameObject resultPopup = GameObject.Find("packageDungeonResultPopup");


			if(resultPopup)
			{
				// Fellow slots are children named "0", "1" and so on. Fellow i goes into slot i,
				// and a fellow with no matching slot is skipped.
				Transform fellowIconTr = resultPopup.transform.FindChild("panel/topBg/fellowIcon");
				
				Transform fellowTr = null;
				
				for(int i = 0; i < dungeonManager.instance.takeFellowList.Count; i++)
				{
					fellowTr = fellowIconTr.FindChild(i.ToString());
					
					string fellowName = dungeonManager.instance.takeFellowList[i];
					
					if(fellowTr)
					{
						fellowTr.gameObject.SetActive(true);

						UISprite frameSp = fellowTr.GetComponent<UISprite>();
						
						// Each entry of takeFellowList serves as the sprite name and as the key
						// into fellowListTable for the grade.
						frameSp.spriteName = fellowName;

						Transform bgforTr = fellowTr.transform.FindChild("bg");
						
						UISprite bgforSp = bgforTr.GetComponent<UISprite>();
						
						Transform edgeTr = fellowTr.transform.FindChild("edge");
						
						UISprite edgeSp = edgeTr.GetComponent<UISprite>();

						gameMgr.instance.setCharacterGradeFrameImg(fellowListTable[fellowName]["grade"].AsInt, bgforSp, edgeSp);
					}
				}

				Transform middlePayTr = resultPopup.transform.FindChild("panel/middleBg/pay");

				string s = "/DB/relicInfo/relicArray";

				// Substring(4) drops the leading "/DB/", so the lookup key is
				// "relicInfo/relicArray".
				JSONNode relicInfoTable = CDTables.instance.GetData(s.Substring(4));
				JSONArray relicInfoAry = relicInfoTable.AsArray;

				int relicIndex = 0;
				int relicIndex2 = -1;
				
				int relicCount = 0;
				int relicCount2 = 0;
				
				int relicKeyOld = -1;
				
				// Groups the taken relic IDs into at most two kinds. E.g. [3,3,7,7,7] gives
				// relicIndex 3 with count 2 and relicIndex2 7 with count 3; a third kind is not
				// shown.
				for(int i = 0; i < dungeonManager.instance.takeRelicList.Count; i++)
				{
					if(i == 0)
					{
						// relicIndex stays the first relic ID seen, and relicIndex2 becomes the
						// first different one. Later IDs matching neither are not counted.
						relicIndex = relicKeyOld = dungeonManager.instance.takeRelicList[i];
						relicCount++;
					}
					else
					{
						relicKeyOld = dungeonManager.instance.takeRelicList[i];
						
						if(relicKeyOld == relicIndex)
						{
							relicIndex = relicKeyOld;
							relicCount++;
						}
						else if(relicIndex2 == -1)
						{
							relicIndex2 = relicKeyOld;
						}
						
						if(relicKeyOld == relicIndex2)
						{
							relicIndex2 = relicKeyOld;
							relicCount2++;
						}
					}

				}

				Transform relicTr1 = middlePayTr.FindChild("0");

				// Each relic row starts hidden and is shown only if its count is above zero, so an
				// empty takeRelicList leaves both rows hidden.
				relicTr1.gameObject.SetActive(false);

				if(relicCount > 0)
				{
					// The relic ID is used directly as an index into relicArray.
					string iconName = relicInfoAry[relicIndex]["icon"].Value;
					string buffName = CDTables.rootJson["language"]["arrayTranslation"][relicInfoAry[relicIndex]["name"].Value][globalGameData.getLanguage()].Value;
					string maxLevelCheck = string.Empty;
					
					s = "/DB/tables/user/relic";
					
					JSONNode userRelicInfo = CDTables.instance.GetData(s.Substring(4));
					
					JSONClass userRelicClass = userRelicInfo as JSONClass;

					// If the user's relic already has the table's maxLevel, only the translated
					// name is shown. Otherwise the relicMaxLevelComment format string gets the
					// count filled in and is appended after the name.
					if(userRelicClass[relicIndex.ToString()]["maxLevel"].AsInt == relicInfoAry[relicIndex]["maxLevel"].AsInt)
					{
						maxLevelCheck = buffName;
					}
					else
					{
						string countText = string.Format(stringMgr.instance.getJsonToStringData("relicMaxLevelComment"), relicCount);
					
						maxLevelCheck = string.Format("{0} {1}", buffName, countText);
					}
				
					relicTr1.gameObject.SetActive(true);
	
					UISprite iconSp1 = relicTr1.FindChild("icon").GetComponent<UISprite>();
					
					iconSp1.spriteName = iconName;
					
					UILabel labelSp1 = relicTr1.FindChild("label").GetComponent<UILabel>();
					
					labelSp1.text = maxLevelCheck;
				}

				// Same as the first row, but for relicIndex2 and relicCount2.
				Transform relicTr2 = middlePayTr.FindChild("1");
				
				relicTr2.gameObject.SetActive(false);

				if(relicCount2 > 0)
				{
					string iconName = relicInfoAry[relicIndex2]["icon"].Value;
					string buffName = CDTables.rootJson["language"]["arrayTranslation"][relicInfoAry[relicIndex2]["name"].Value][globalGameData.getLanguage()].Value;
					string maxLevelCheck = string.Empty;
					
					s = "/DB/tables/user/relic";
					
					JSONNode userRelicInfo = CDTables.instance.GetData(s.Substring(4));
					
					JSONClass userRelicClass = userRelicInfo as JSONClass;
					
					if(userRelicClass[relicIndex2.ToString()]["maxLevel"].AsInt == relicInfoAry[relicIndex2]["maxLevel"].AsInt)
					{
						maxLevelCheck = buffName;
					}
					else
					{
						string countText = string.Format(stringMgr.instance.getJsonToStringData("relicMaxLevelComment"), relicCount2);
						
						maxLevelCheck = string.Format("{0} {1}", buffName, countText);
					}

					relicTr2.gameObject.SetActive(true);
					
					UISprite iconSp1 = relicTr2.FindChild("icon").GetComponent<UISprite>();
					
					iconSp1.spriteName = iconName;
					
					UILabel labelSp1 = relicTr2.FindChild("label").GetComponent<UILabel>();
					
					labelSp1.text = maxLevelCheck;
				}

				


				Transform helpTextTr = middlePayTr.FindChild("helpText");
				
				helpTextTr.gameObject.SetActive(false);
				
				// The help text shows whenever at least one relic row is shown.
				if(relicCount > 0 || relicCount2 > 0)
				{
					helpTextTr.gameObject.SetActive(true);
				}

				Transform bottomPayTr = resultPopup.transform.FindChild("panel/bottomBg/pay");
				
				if(bottomPayTr)
				{
					
					Transform payTr = null;
					
					int payKey = 0;
					
					int payValue = 0;
					
					int payIndex = 0;

					// Walks five amounts in a fixed order, each with its pay key for getPayIcon:
					// takeCash 1, takeJungsu 5, takeMapae 2, takeSoulStone 4, takeMileage 3.
					for(int i = 0; i < 5; i++)
					{
						payValue = 0;
						
						switch(i)
						{
						case 0:
							payValue = dungeonManager.instance.takeCash;
							payKey = 1;
							break;
						case 1:
							payValue = dungeonManager.instance.takeJungsu;
							payKey = 5;
							break;
						case 2:
							payValue = dungeonManager.instance.takeMapae;
							payKey = 2;
							break;
						case 3:
							payValue = dungeonManager.instance.takeSoulStone;
							payKey = 4;
							break;
						case 4:
							payValue = dungeonManager.instance.takeMileage;
							payKey = 3;
							
							break;
						default:
							break;
						}
						
						// Zero amounts are skipped without using a slot, so the shown rows stay
						// packed. For example, with only takeJungsu 50 and takeMileage 3 non-zero,
						// slot "0" shows pay key 5 with "X 50" and slot "1" shows pay key 3 with
						// "X 3". Slots not filled here are left as they are.
						if(payValue == 0)
						{
							continue;
						}
						
						payTr = bottomPayTr.FindChild(payIndex.ToString());
						payTr.gameObject.SetActive(true);
						
						payIndex++;
						
						UISprite payIconSp = payTr.FindChild("icon").GetComponent<UISprite>();
						
						payIconSp.spriteName = gameMgr.instance.getPayIcon(payKey);
						
						UILabel payLabel = payTr.FindChild("label").GetComponent<UILabel>();
						
						payLabel.text = "X "+payValue.ToString();
					}
					
					
				}
				
				

				
				// Finish sits inside the popup check, so when the popup is not found this action
				// does not call Finish.
				Finish();
			}
		}
	}
}
