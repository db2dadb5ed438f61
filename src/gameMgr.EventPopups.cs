/*
 * Refreshes three event popups and tracks event-step completion. It reads user progress and event
 * settings from the CDTables JSON tree and writes flags, reward snapshots and costume resets back
 * into that same tree. It calls eventMgr.instance.eventStepUp when a step's finish condition
 * holds. Each updateEventPopStepN method stores a countdown label transform in the shared field
 * eventRemainTimeTr, and the check methods and eventStep3Time later write their countdown text
 * into it. So the timer label always follows whichever popup was refreshed last. checkAllEvent
 * picks one check per current event step: eventStep1 runs check0, eventStep2 runs check1,
 * eventStep3 runs check2 and eventStep4 runs check3.
 */
using UnityEngine;
using DMSimpleJSON;

public partial class gameMgr : MonoBehaviour
{
    #region eventPopup
    public void updateEventPopStep1()
    {
        // Read before eventPopupCompleteCheck1 runs at the end of this method, so the panel layout
        // uses the day computed by the previous check. That value counts whole days since the
        // start from 0, so it stays within 0–6 while the event runs.
        int localDay = eventMgr.instance.eventStep1Day;

        GameObject eventPop = GameObject.Find("eventPopup1");

        string codeStr = "/DB/tables/user/eventInfo/eventStep1";
        // Substring(4) removes the four-character "/DB/" prefix, so GetData receives
        // "tables/user/eventInfo/eventStep1". Every path lookup in this file uses the same
        // pattern.
        JSONNode tableRoot = CDTables.instance.GetData(codeStr.Substring(4));

        codeStr = "/DB/eventInfo/eventStepInfo1";
        JSONNode infoRoot = CDTables.instance.GetData(codeStr.Substring(4));

        // Everything below runs only while a GameObject named eventPopup1 exists in the scene. The
        // two reward grants are also inside this check, so they happen only when the popup is
        // being refreshed.
        if ( eventPop )
        {
            bool isDayEnd = tableRoot["end"].AsBool;
        
            //4일차 보상
            {
                bool isDay4Reward = tableRoot["day4reward"].AsBool;
                // Granted at most once: the day4reward flag is written back into the user table
                // before the reward is paid. Because days count from 0, the value 4 is the day on
                // which panel5 (titled 5) is active.
                if ( eventMgr.instance.eventStep1Day == 4 && !isDay4Reward )
                {
                    tableRoot["day4reward"].AsBool = true;
                    // The boost amount comes from the event settings (day4cfViewReward/reward),
                    // not from the user table. The same eventHelp30 text is shown as a system
                    // message with 5.0f as the duration argument.
                    int nCfValue = infoRoot["day4cfViewReward"]["reward"].AsInt;
                    cfBoostCountUp(nCfValue);
                    systemMessage(stringMgr.instance.getJsonToStringData("eventHelp30"), 5.0f);
                    cfBoostCountTextUpdate();
                }
            }
           
            //6일차 보상
            {
                bool isDay6Reward = tableRoot["day6reward"].AsBool;
                // Same once-only pattern as the day-4 reward, keyed on day6reward. It runs when
                // panel7 is the active panel and pays the configured day6cashReward amount through
                // payRise as cash.
                if ( eventMgr.instance.eventStep1Day == 6 && !isDay6Reward )
                {
                    tableRoot["day6reward"].AsBool = true;
                    int nCashValue = infoRoot["day6cashReward"]["reward"].AsInt;
                    payRise(globalGameData.payType.cash, nCashValue, string.Empty, true, 5);
                }
            }
           
            //팝업 초기화
            Transform panel1 = eventPop.transform.FindChild("panel1");
            Transform panel2 = eventPop.transform.FindChild("panel2");
            Transform panel3 = eventPop.transform.FindChild("panel3");
            Transform panel4 = eventPop.transform.FindChild("panel4");
            Transform panel5 = eventPop.transform.FindChild("panel5");
            Transform panel6 = eventPop.transform.FindChild("panel6");
            Transform panel7 = eventPop.transform.FindChild("panel7");
            Transform panel8 = eventPop.transform.FindChild("panel8");

            // activePos holds the current day's panel, lastPos sits below it for the following
            // day's panel, and hidePos is far off to the side for all the others.
            Vector3 activePos = new Vector3(0.0f, 100.0f, 0.0f);
            Vector3 lastPos = new Vector3(0.0f, -450.0f, 0.0f);
            Vector3 hidePos = new Vector3(1500.0f, 800.0f, 0.0f);

            // All eight panels are first sent to hidePos, so only the two placed by the switch
            // below stay visible, whatever the previous day's layout was.
            panel1.localPosition = hidePos;
            panel2.localPosition = hidePos;
            panel3.localPosition = hidePos;
            panel4.localPosition = hidePos;
            panel5.localPosition = hidePos;
            panel6.localPosition = hidePos;
            panel7.localPosition = hidePos;
            panel8.localPosition = hidePos;
            
            // Example: localDay 2 puts panel3 at (0,100) and panel4 at (0,-450) and takes panel3's
            // timeText as the countdown label. panel8 appears only on day 6, below panel7. A value
            // outside 0–6 matches no case and leaves eventRemainTimeTr as it was.
            switch ( localDay )
            {
                case 0:
                    panel1.localPosition = activePos;
                    panel2.localPosition = lastPos;
                    eventRemainTimeTr = panel1.FindChild("timeText");
                    break;
                case 1:
                    panel2.localPosition = activePos;
                    panel3.localPosition = lastPos;
                    eventRemainTimeTr = panel2.FindChild("timeText");
                    break;
                case 2:
                    panel3.localPosition = activePos;
                    panel4.localPosition = lastPos;
                    eventRemainTimeTr = panel3.FindChild("timeText");
                    break;
                case 3:
                    panel4.localPosition = activePos;
                    panel5.localPosition = lastPos;
                    eventRemainTimeTr = panel4.FindChild("timeText");
                    break;
                case 4:
                    panel5.localPosition = activePos;
                    panel6.localPosition = lastPos;
                    eventRemainTimeTr = panel5.FindChild("timeText");
                    break;
                case 5:
                    panel6.localPosition = activePos;
                    panel7.localPosition = lastPos;
                    eventRemainTimeTr = panel6.FindChild("timeText");
                    break;
                case 6:
                    panel7.localPosition = activePos;
                    panel8.localPosition = lastPos;
                    eventRemainTimeTr = panel7.FindChild("timeText");
                    break;
            }
            
            // Only the active panel's timeText is switched on here. This method never turns off
            // the other panels' timeText objects; those panels are simply moved off-screen.
            eventRemainTimeTr.gameObject.SetActive(true);

            //남은 시간 갱신
            string strTemp = string.Format("{0}:{1}",
                                            stringMgr.instance.getJsonToStringData("remainTime"), 
                                            getStringTime3(eventMgr.instance.eventStep1remainSec));
            // This countdown is immediately rewritten by eventPopupCompleteCheck1 at the end of
            // this method, using the remaining seconds it recalculates.
            gameObjectSetMgr.instance.setGameObjectLabel(eventRemainTimeTr, strTemp);
            
            //팝업 내부 텍스트들 초기화
            Transform title, sub, comment, value, comment2, value1, value2;
            
            string dayTitle = string.Empty;
            string dayText = string.Empty;
            string fieldText = string.Empty;
            string iconText4 = string.Empty;   

            string labelTemp = string.Empty;
            
            // The day titles are a digit followed by the localized dayText, e.g. "3" + dayText.
            // The two icon labels reuse the eventHelp17 text with "1" or "2" appended.
            dayText = stringMgr.instance.getJsonToStringData("dayText");
            iconText4 = stringMgr.instance.getJsonToStringData("eventHelp17") + "1";
            fieldText = stringMgr.instance.getJsonToStringData("eventHelp17") + "2";

            // Every panel from 1 to 7 follows the same child layout: titleBg/day, titleBg/title,
            // and one or two icon blocks under bg/iconBg1 and bg/iconBg2.
            title = panel1.FindChild("titleBg/day");
            sub = panel1.FindChild("titleBg/title");
            comment = panel1.FindChild("bg/iconBg1/label");
            value = panel1.FindChild("bg/iconBg1/comment");
            comment2 = panel1.FindChild("bg/iconBg2/label");
            value1 = panel1.FindChild("bg/iconBg2/comment");
            
            dayTitle = string.Format("1{0}", dayText);
            gameObjectSetMgr.instance.setGameObjectLabel(title, dayTitle);
            
            labelTemp = stringMgr.instance.getJsonToStringData("eventHelp15");
            gameObjectSetMgr.instance.setGameObjectLabel(sub, labelTemp);

            gameObjectSetMgr.instance.setGameObjectLabel(comment, iconText4);

            gameObjectSetMgr.instance.setGameObjectLabel(comment2, fieldText);

            labelTemp = stringMgr.instance.getJsonToStringData("eventHelp16");
            gameObjectSetMgr.instance.setGameObjectLabel(value, labelTemp);

            labelTemp = stringMgr.instance.getJsonToStringData("eventHelp18");
            gameObjectSetMgr.instance.setGameObjectLabel(value1, labelTemp);

            title = panel2.FindChild("titleBg/day");
            sub = panel2.FindChild("titleBg/title");
            comment = panel2.FindChild("bg/iconBg1/label");
            value = panel2.FindChild("bg/iconBg1/comment");
            comment2 = panel2.FindChild("bg/iconBg2/label");
            value1 = panel2.FindChild("bg/iconBg2/comment");

            dayTitle = string.Format("2{0}", dayText);
            gameObjectSetMgr.instance.setGameObjectLabel(title, dayTitle);

            labelTemp = stringMgr.instance.getJsonToStringData("eventHelp19");
            gameObjectSetMgr.instance.setGameObjectLabel(sub, labelTemp);

            gameObjectSetMgr.instance.setGameObjectLabel(comment, iconText4);

            gameObjectSetMgr.instance.setGameObjectLabel(comment2, fieldText);

            labelTemp = stringMgr.instance.getJsonToStringData("eventHelp21");
            gameObjectSetMgr.instance.setGameObjectLabel(value, labelTemp);

            labelTemp = stringMgr.instance.getJsonToStringData("eventHelp22");
            gameObjectSetMgr.instance.setGameObjectLabel(value1, labelTemp);

            // panel3 has only the first icon block, so comment2 and value1 are not looked up or
            // set for it.
            title = panel3.FindChild("titleBg/day");
            sub = panel3.FindChild("titleBg/title");
            comment = panel3.FindChild("bg/iconBg1/label");
            value = panel3.FindChild("bg/iconBg1/comment");

            dayTitle = string.Format("3{0}", dayText);
            gameObjectSetMgr.instance.setGameObjectLabel(title, dayTitle);

            labelTemp = stringMgr.instance.getJsonToStringData("eventHelp23");
            gameObjectSetMgr.instance.setGameObjectLabel(sub, labelTemp);

            gameObjectSetMgr.instance.setGameObjectLabel(comment, iconText4);

            labelTemp = stringMgr.instance.getJsonToStringData("eventHelp24");
            gameObjectSetMgr.instance.setGameObjectLabel(value, labelTemp);

            labelTemp = stringMgr.instance.getJsonToStringData("eventHelp25");
            title = panel4.FindChild("titleBg/day");
            sub = panel4.FindChild("titleBg/title");
            comment = panel4.FindChild("bg/iconBg1/label");
            value = panel4.FindChild("bg/iconBg1/comment");
            comment2 = panel4.FindChild("bg/iconBg2/label");

            value1 = panel4.FindChild("bg/iconBg2/comment");
            // panel4 has an extra comment1 label under iconBg2, while panels 6 and 7 below take
            // their comment1 from iconBg1.
            value2 = panel4.FindChild("bg/iconBg2/comment1");

            dayTitle = string.Format("4{0}", dayText);
            gameObjectSetMgr.instance.setGameObjectLabel(title, dayTitle);

            labelTemp = stringMgr.instance.getJsonToStringData("eventHelp26");
            gameObjectSetMgr.instance.setGameObjectLabel(sub, labelTemp);

            gameObjectSetMgr.instance.setGameObjectLabel(comment, iconText4);

            gameObjectSetMgr.instance.setGameObjectLabel(comment2, fieldText);

            labelTemp = stringMgr.instance.getJsonToStringData("eventHelp27");
            gameObjectSetMgr.instance.setGameObjectLabel(value, labelTemp);

            labelTemp = stringMgr.instance.getJsonToStringData("eventHelp28");
            gameObjectSetMgr.instance.setGameObjectLabel(value1, labelTemp);

            labelTemp = stringMgr.instance.getJsonToStringData("eventHelp37");
            gameObjectSetMgr.instance.setGameObjectLabel(value2, labelTemp);

            title = panel5.FindChild("titleBg/day");
            sub = panel5.FindChild("titleBg/title");
            comment = panel5.FindChild("bg/iconBg1/label");
            value = panel5.FindChild("bg/iconBg1/comment");
            comment2 = panel5.FindChild("bg/iconBg2/label");

            value1 = panel5.FindChild("bg/iconBg2/comment");

            dayTitle = string.Format("5{0}", dayText);
            gameObjectSetMgr.instance.setGameObjectLabel(title, dayTitle);

            labelTemp = stringMgr.instance.getJsonToStringData("eventHelp29");
            gameObjectSetMgr.instance.setGameObjectLabel(sub, labelTemp);

            gameObjectSetMgr.instance.setGameObjectLabel(comment, iconText4);

            gameObjectSetMgr.instance.setGameObjectLabel(comment2, fieldText);

            // panel5 shows eventHelp30 in both icon comments, the same text used by the day-4
            // reward message above.
            labelTemp = stringMgr.instance.getJsonToStringData("eventHelp30");
            gameObjectSetMgr.instance.setGameObjectLabel(value, labelTemp);

            labelTemp = stringMgr.instance.getJsonToStringData("eventHelp30");
            gameObjectSetMgr.instance.setGameObjectLabel(value1, labelTemp);
            
            title = panel6.FindChild("titleBg/day");
            sub = panel6.FindChild("titleBg/title");
            comment = panel6.FindChild("bg/iconBg1/label");
            value = panel6.FindChild("bg/iconBg1/comment");
            comment2 = panel6.FindChild("bg/iconBg2/label");

            value1 = panel6.FindChild("bg/iconBg2/comment");
            value2 = panel6.FindChild("bg/iconBg1/comment1");

            dayTitle = string.Format("6{0}", dayText);
            gameObjectSetMgr.instance.setGameObjectLabel(title, dayTitle);

            labelTemp = stringMgr.instance.getJsonToStringData("eventHelp31");
            gameObjectSetMgr.instance.setGameObjectLabel(sub, labelTemp);

            gameObjectSetMgr.instance.setGameObjectLabel(comment, iconText4);

            gameObjectSetMgr.instance.setGameObjectLabel(comment2, fieldText);

            labelTemp = stringMgr.instance.getJsonToStringData("eventHelp32");
            gameObjectSetMgr.instance.setGameObjectLabel(value, labelTemp);

            labelTemp = stringMgr.instance.getJsonToStringData("eventHelp38");
            gameObjectSetMgr.instance.setGameObjectLabel(value2, labelTemp);

            labelTemp = stringMgr.instance.getJsonToStringData("eventHelp33");
            gameObjectSetMgr.instance.setGameObjectLabel(value1, labelTemp);

            title = panel7.FindChild("titleBg/day");
            sub = panel7.FindChild("titleBg/title");
            comment = panel7.FindChild("bg/iconBg1/label");
            value = panel7.FindChild("bg/iconBg1/comment");
            comment2 = panel7.FindChild("bg/iconBg2/label");

            value1 = panel7.FindChild("bg/iconBg2/comment");
            value2 = panel7.FindChild("bg/iconBg1/comment1");

            dayTitle = string.Format("7{0}", dayText);
            gameObjectSetMgr.instance.setGameObjectLabel(title, dayTitle);

            labelTemp = stringMgr.instance.getJsonToStringData("eventHelp34");
            gameObjectSetMgr.instance.setGameObjectLabel(sub, labelTemp);

            gameObjectSetMgr.instance.setGameObjectLabel(comment, iconText4);

            gameObjectSetMgr.instance.setGameObjectLabel(comment2, fieldText);

            labelTemp = stringMgr.instance.getJsonToStringData("eventHelp35");
            gameObjectSetMgr.instance.setGameObjectLabel(value, labelTemp);

            labelTemp = stringMgr.instance.getJsonToStringData("eventHelp38");
            gameObjectSetMgr.instance.setGameObjectLabel(value2, labelTemp);

            labelTemp = stringMgr.instance.getJsonToStringData("eventHelp36");
            gameObjectSetMgr.instance.setGameObjectLabel(value1, labelTemp);

            //label
            title = panel8.FindChild("timeText");
            // panel8 has no countdown; its timeText label shows the eventEnd text instead.
            labelTemp = stringMgr.instance.getJsonToStringData("eventEnd");
            gameObjectSetMgr.instance.setGameObjectLabel(title, labelTemp);

            // Recomputes eventStep1Day and the remaining seconds and rewrites the countdown label.
            // After the seventh full day it also ends the step and advances the event.
            eventPopupCompleteCheck1();
        }
    }

    /// <summary>
    /// Refreshes the three-day popup for event step 2. Each day button shows the user's count for
    /// that day against a shared limit from the settings. The check at the end sets the countdown
    /// text and may end the step.
    /// </summary>
    public void updateEventPopStep2()
    {
        GameObject eventPop = GameObject.Find("eventPopup2");

        string btnText = string.Empty;
        string strTemp = string.Empty;
        string labelTemp = string.Empty;

        string codeStr = "/DB/tables/user/eventInfo/eventStep2";
        JSONNode tableRoot = CDTables.instance.GetData(codeStr.Substring(4));

        // The limit path points straight at a value node, so limitRoot.AsInt below is the number
        // itself rather than an object.
        codeStr = "/DB/eventInfo/eventStepInfo2/fellowLimitCount/value";
        JSONNode limitRoot = CDTables.instance.GetData(codeStr.Substring(4));

        if ( eventPop )
        {
            bool isDayEnd = tableRoot["end"].AsBool;

            eventRemainTimeTr = eventPop.transform.FindChild("btnPanel/timeText");
            // The countdown is visible only while the step's end flag is false, and endEventText
            // only once it is true, so exactly one of the two shows.
            eventRemainTimeTr.gameObject.SetActive(!isDayEnd);

            Transform endText = eventPop.transform.FindChild("btnPanel/endEventText");
            endText.gameObject.SetActive(isDayEnd);

            Transform btn1 = eventPop.transform.FindChild("btnPanel/btn1");
            Transform btn2 = eventPop.transform.FindChild("btnPanel/btn2");
            Transform btn3 = eventPop.transform.FindChild("btnPanel/btn3");

            // All three buttons are forced into the complete state with wait and gift hidden. The
            // complete button's label is then overwritten with a progress count.
            eventRewardBtnInit(btn1, false, false, true);
            eventRewardBtnInit(btn2, false, false, true);
            eventRewardBtnInit(btn3, false, false, true);
            
            Transform btnText1 = eventPop.transform.FindChild("btnPanel/btn1/completeBtn/label");
            Transform btnText2 = eventPop.transform.FindChild("btnPanel/btn2/completeBtn/label");
            Transform btnText3 = eventPop.transform.FindChild("btnPanel/btn3/completeBtn/label");
            
            int limitCount = limitRoot.AsInt;
            int tempCount = tableRoot["dayCount1"].AsInt;
            // Example: dayCount1 of 3 and a limit of 5 show "3/5". The same limit is used for all
            // three days.
            btnText = string.Format("{0}/{1}", tempCount, limitCount);
            gameObjectSetMgr.instance.setGameObjectLabel(btnText1, btnText);

            tempCount = tableRoot["dayCount2"].AsInt;
            btnText = string.Format("{0}/{1}", tempCount, limitCount);
            gameObjectSetMgr.instance.setGameObjectLabel(btnText2, btnText);

            tempCount = tableRoot["dayCount3"].AsInt;
            btnText = string.Format("{0}/{1}", tempCount, limitCount);
            gameObjectSetMgr.instance.setGameObjectLabel(btnText3, btnText);

            Transform btnLabel1 = btn1.FindChild("bg/label");
            Transform btnLabel2 = btn2.FindChild("bg/label");
            Transform btnLabel3 = btn3.FindChild("bg/label");

            //1일차
            labelTemp = stringMgr.instance.getJsonToStringData("dayText");
            // Each button label is the day number, dayText and the former text, e.g. "2" + dayText
            // + " " + former.
            btnText = stringMgr.instance.getJsonToStringData("former");
            strTemp = string.Format("1{0} {1}", labelTemp, btnText);
            gameObjectSetMgr.instance.setGameObjectLabel(btnLabel1, strTemp);
            
            //2일차
            strTemp = string.Format("2{0} {1}", labelTemp, btnText);
            gameObjectSetMgr.instance.setGameObjectLabel(btnLabel2, strTemp);

            //3일차
            strTemp = string.Format("3{0} {1}", labelTemp, btnText);
            gameObjectSetMgr.instance.setGameObjectLabel(btnLabel3, strTemp);

            // Sets the countdown label through eventRemainTimeTr, which was just pointed at this
            // popup's btnPanel/timeText.
            eventPopupCompleteCheck2();
        }
    }

    /// <summary>
    /// Refreshes the step-3 popup, which offers two rewards on separate buttons: btn1 for mileage
    /// and btn2 for cash. It shows a countdown to eventEndDaySec and, when the event is over, the
    /// amounts stored at its end.
    /// </summary>
    public void updateEventPopStep3()
    {
        GameObject eventPop = GameObject.Find("eventPopup3");

        string btnText = string.Empty;
        string labelTemp = string.Empty;
        string dateText = string.Empty;

        int tempCash = 0;
        long tempMileage = 0;

        string codeStr = "/DB/tables/user/eventInfo/eventStep3";
        JSONNode tableRoot = CDTables.instance.GetData(codeStr.Substring(4));

        if ( eventPop )
        {
            int eventEndSec = 0;
            int localSec = LOCAL_SECOND;
            int tableEndSec = tableRoot["eventEndDaySec"].AsInt;

            bool isDateFinish = false;

            // Seconds left until the stored end time. Example: end 90000 and now 90500 give -500,
            // which counts as finished. Zero also counts as finished.
            eventEndSec = tableEndSec - localSec;

            if ( eventEndSec <= 0 )
            {
                isDateFinish = true;
            }

            // Runs before the buttons are drawn, so that an end date that has just passed sets the
            // reward states first. That check can call this method again; it writes end = true
            // before doing so, which stops a second nested call.
            eventPopupCompleteCheck3();

            Transform endText = eventPop.transform.FindChild("btnPanel/endEventText");
            endText.gameObject.SetActive(isDateFinish);

            eventRemainTimeTr = eventPop.transform.FindChild("btnPanel/timeText");
            labelTemp = stringMgr.instance.getJsonToStringData("eventHelp13");
            dateText = getStringTime4(eventEndSec);
            btnText = string.Format("{0} {1}", labelTemp, dateText);
            gameObjectSetMgr.instance.setGameObjectLabel(eventRemainTimeTr, btnText);

            Transform btn1 = eventPop.transform.FindChild("btnPanel/0");
            Transform btn2 = eventPop.transform.FindChild("btnPanel/1");

            // Reward states read here are 0, 1 or 2. Only 1 (ready) and 2 (taken) are treated
            // specially; any other value shows neither gift nor complete.
            int mileageState = CDTables.rootJson["tables"]["user"]["eventInfo"]["eventStep3"]["mileageState"].AsInt;
            int cashState = CDTables.rootJson["tables"]["user"]["eventInfo"]["eventStep3"]["cashState"].AsInt;

            bool isMileageWait = mileageState == 1;
            bool isMileageComplete = mileageState == 2;

            bool isCashWait = cashState == 1;
            bool isCashComplete = cashState == 2;

            // Before the end date, both buttons show wait. After it, a button shows gift only if
            // its own state is 1 and neither reward is taken yet. Taking either reward switches
            // both buttons to complete, so only one of the two can be collected.
            eventRewardBtnInit(btn1, !isDateFinish, (isMileageWait && !isMileageComplete && !isCashComplete), (isMileageComplete || isCashComplete));
            eventRewardBtnInit(btn2, !isDateFinish, (isCashWait && !isMileageComplete && !isCashComplete), (isMileageComplete || isCashComplete));

            // eventStepUp is called on every refresh in which either reward state is 2, not just
            // the first one.
            if ( isMileageComplete || isCashComplete )
            {
                eventMgr.instance.eventStepUp();
            }

            Transform btnLabel1 = btn1.FindChild("bg/label");
            Transform btnLabel2 = btn2.FindChild("bg/label");

            btnText = stringMgr.instance.getJsonToStringData("eventHelp12");
            gameObjectSetMgr.instance.setGameObjectLabel(btnLabel1, btnText);
            gameObjectSetMgr.instance.setGameObjectLabel(btnLabel2, btnText);


            Transform btnValue1 = btn1.FindChild("bg/value");
            Transform btnValue2 = btn2.FindChild("bg/value");

            codeStr = "/DB/tables/user";
            JSONNode userRoot= CDTables.instance.GetData(codeStr.Substring(4));

            int tableCash = userRoot["cash"].AsInt;
            long tableMileage = userRoot["mileage"].AsLong;

            // After the end date, the popup shows the halves snapshotted into the step-3 table by
            // eventPopupCompleteCheck3. Before it, it shows live halves of the current balances,
            // e.g. cash 901 shows 450 through integer division.
            if ( isDateFinish )
            {
                tempCash = tableRoot["cash"].AsInt;
                btnText = tempCash.ToString();
                
                tempMileage = tableRoot["mileage"].AsLong;
                dateText = tempMileage.ToString();
            }
            else
            {
                tempCash = tableCash / 2;
                btnText = tempCash.ToString();
                
                tempMileage = tableMileage / 2;
                dateText = tempMileage.ToString();
            }

            // btnText and dateText are reused as value holders here: dateText carries the mileage
            // for btn1 and btnText carries the cash for btn2.
            gameObjectSetMgr.instance.setGameObjectLabel(btnValue1, dateText);
            gameObjectSetMgr.instance.setGameObjectLabel(btnValue2, btnText);
        }
    }
    #endregion

    #region general eventPopup chk func
    /// <summary>
    /// Runs one completion check for the current event step. An unlisted step value runs nothing.
    /// </summary>
    private void checkAllEvent()
    {
        switch ( eventMgr.instance.currentEventStep )
        {
            case eventMgr.EEVENTSTEP.eventStep1:
                eventPopupCompleteCheck0();
                break;
            case eventMgr.EEVENTSTEP.eventStep2:
                eventPopupCompleteCheck1();
                break;
            case eventMgr.EEVENTSTEP.eventStep3:
                eventPopupCompleteCheck2();
                break;
            case eventMgr.EEVENTSTEP.eventStep4:
                eventPopupCompleteCheck3();
                break;
        }
    }

    /// <summary>
    /// Event step 0 ends when every one of nine progress categories has been stepped through all of
    /// its configured entries. It then sets the end flag and advances the event.
    /// </summary>
    private void eventPopupCompleteCheck0()
    {
        string strTemp = "/DB/eventInfo/eventStepInfo0";

        JSONNode infoRoot = CDTables.instance.GetData(strTemp.Substring(4));
        strTemp = "/DB/tables/user/eventInfo/eventStep0";

        JSONNode tableRoot = CDTables.instance.GetData(strTemp.Substring(4));
        
        //step list
        JSONNode infoStage = infoRoot["stage"];
        JSONNode infoLevel = infoRoot["level"];
        JSONNode infoStone = infoRoot["stoneDungeon"];
        JSONNode infoFormer = infoRoot["former"];
        JSONNode infoUpgrade = infoRoot["fellowUpgrade"];
        JSONNode infoSaint = infoRoot["saintLevel"];
        JSONNode infoTakeFellow = infoRoot["fellowTakeGrade"];
        JSONNode infoRelic = infoRoot["relic"];
        JSONNode infoCfView = infoRoot["cfView"];

        //step array
        JSONArray infoStageList = infoStage.AsArray;     
        JSONArray infoLevelList = infoLevel.AsArray;     
        JSONArray infoStoneList = infoStone.AsArray;     
        JSONArray infoFormerList = infoFormer.AsArray;     
        JSONArray infoUpgradeList = infoUpgrade.AsArray;     
        JSONArray infoSaintList = infoSaint.AsArray;     
        JSONArray infoTakeFellowList = infoTakeFellow.AsArray;     
        JSONArray infoRelicList = infoRelic.AsArray;     
        JSONArray infoCfViewList = infoCfView.AsArray;
        
        //step size
        int infoStageMax = infoStage.Count;
        int infoLevelMax = infoLevel.Count;
        int infoStoneMax = infoStone.Count;
        int infoFormerMax = infoFormer.Count;
        int infoUpgradeMax = infoUpgrade.Count;
        int infoSaintMax = infoSaint.Count;
        int infoTakeFellowMax = infoTakeFellow.Count;
        int infoRelicMax = infoRelic.Count;
        int infoCfViewMax = infoCfView.Count;

        bool isAllComplete = true;
        int tempInt = 2;

        //stage
        int tableStep = tableRoot["stage"]["step"].AsInt;
        JSONArray tableStageState = tableRoot["stage"]["state"].AsArray;
        
        if ( tableStep < infoStageMax )
        {
            tempInt = tableStageState[tableStep].AsInt;
        }

        if ( isAllComplete )
        {
            // Any step below the entry count already fails the first test, and a step at or past
            // it leaves tempInt at its reset value 2. So a category passes exactly when step >=
            // count: for example, three stage entries need a step of 3.
            if ( tableStep < infoStageMax || tempInt < 2 )
            {
                isAllComplete = false;
            }    
        }
        
        //levelUp
        tempInt = 2;
        tableStep = tableRoot["level"]["step"].AsInt;
        JSONArray tableLevelState = tableRoot["level"]["state"].AsArray;

        if ( tableStep < infoLevelMax )
        {
            tempInt = tableLevelState[tableStep].AsInt;
        }

        // Once a category has failed, the later categories are still read but no longer tested,
        // and the overall result stays false.
        if ( isAllComplete )
        {
            if ( tableStep < infoLevelMax || tempInt < 2 )
            {
                isAllComplete = false;
            }    
        }
        
        //stoneDungeon
        tempInt = 2;
        tableStep = tableRoot["stoneDungeon"]["step"].AsInt;
        JSONArray tableStoneState = tableRoot["stoneDungeon"]["state"].AsArray;

        if ( tableStep < infoStoneMax )
        {
            tempInt = tableStoneState[tableStep].AsInt;
        }

        if ( isAllComplete )
        {
            if ( tableStep < infoStoneMax || tempInt < 2 )
            {
                isAllComplete = false;
            }    
        }

        //former
        tempInt = 2;
        tableStep = tableRoot["former"]["step"].AsInt;
        JSONArray tableFormerState = tableRoot["former"]["state"].AsArray;

        if ( tableStep < infoFormerMax )
        {
            tempInt = tableFormerState[tableStep].AsInt;
        }

        if ( isAllComplete )
        {
            if ( tableStep < infoFormerMax || tempInt < 2 )
            {
                isAllComplete = false;
            }    
        }

        //upgrade
        tempInt = 2;
        tableStep = tableRoot["fellowUpgrade"]["step"].AsInt;
        JSONArray tableFormerUpgradeState = tableRoot["fellowUpgrade"]["state"].AsArray;

        if ( tableStep < infoUpgradeMax )
        {
            tempInt = tableFormerUpgradeState[tableStep].AsInt;
        }

        if ( isAllComplete )
        {
            if ( tableStep < infoUpgradeMax || tempInt < 2 )
            {
                isAllComplete = false;
            }    
        }

        //saintLevel
        tempInt = 2;
        tableStep = tableRoot["saintLevel"]["step"].AsInt;
        JSONArray tableSaintState = tableRoot["saintLevel"]["state"].AsArray;

        if ( tableStep < infoSaintMax )
        {
            tempInt = tableSaintState[tableStep].AsInt;
        }

        if ( isAllComplete )
        {
            if ( tableStep < infoSaintMax || tempInt < 2 )
            {
                isAllComplete = false;
            }    
        }

        //takeFellow
        tempInt = 2;
        tableStep = tableRoot["fellowTakeGrade"]["step"].AsInt;
        JSONArray tableTakeState = tableRoot["fellowTakeGrade"]["state"].AsArray;

        if ( tableStep < infoTakeFellowMax )
        {
            tempInt = tableTakeState[tableStep].AsInt;
        }

        if ( isAllComplete )
        {
            if ( tableStep < infoTakeFellowMax || tempInt < 2 )
            {
                isAllComplete = false;
            }    
        }

        //relic
        tempInt = 2;
        tableStep = tableRoot["relic"]["step"].AsInt;
        JSONArray tableRelicState = tableRoot["relic"]["state"].AsArray;

        if ( tableStep < infoRelicMax )
        {
            tempInt = tableRelicState[tableStep].AsInt;
        }

        if ( isAllComplete )
        {
            if ( tableStep < infoRelicMax || tempInt < 2 )
            {
                isAllComplete = false;
            }    
        }

        //cfView
        tempInt = 2;
        tableStep = tableRoot["cfView"]["step"].AsInt;
        JSONArray tableCfViewState = tableRoot["cfView"]["state"].AsArray;

        if ( tableStep < infoCfViewMax )
        {
            tempInt = tableCfViewState[tableStep].AsInt;
        }

        if ( isAllComplete )
        {
            if ( tableStep < infoCfViewMax || tempInt < 2 )
            {
                isAllComplete = false;
            }    
        }
        
        if ( isAllComplete )
        {
            // The end flag is written before eventStepUp so the step's stored data records
            // completion whatever the step change does next.
            tableRoot["end"].AsBool = true;
            eventMgr.instance.eventStepUp();
        }
    }

    /// <summary>
    /// Tracks the seven-day event step 1 from eventStartDaySec. It sets the current day index and
    /// the seconds left in that day, releases a dungeon costume once from the third day on, and
    /// ends the step after seven full days.
    /// </summary>
    private void eventPopupCompleteCheck1()
    {
        string dateTemp = "/DB/tables/user/eventInfo/eventStep1";
        JSONNode tableRoot = CDTables.instance.GetData(dateTemp.Substring(4));

        int diffSec = 0;
        int localSec = LOCAL_SECOND;   
        int tableStartSec = tableRoot["eventStartDaySec"].AsInt;
        int diffDay = 0;

        //FREE COSTUME
        diffSec = localSec - tableStartSec;

        // A clock earlier than the start time is clamped to 0, so it counts as day 0 with a full
        // day remaining, never a negative day.
        if ( diffSec < 0 )
        {
            diffSec = 0;
        }

        int dayToSec = 86400;
        // Example: a diffSec of 176400 gives diffDay 2 (172800 seconds are whole days). The
        // remaining time below is then 86400 − 3600 = 82800 seconds.
        diffDay = diffSec / dayToSec;

        // From day index 2 on, and only until cosRelease is set, the current dungeon costume is
        // checked with checkBouCostum. If that returns false, the costume is reset to 0 and
        // cosRelease is set so this block runs once.
        if ( diffDay > 1 && !CDTables.rootJson["tables"]["user"]["eventInfo"]["eventStep1"]["cosRelease"].AsBool )
        {
            int currentCos = CDTables.rootJson["tables"]["user"]["player"]["currentDungeonCos"].AsInt;
            bool isCanCos = checkBouCostum(currentCos);

            if ( !isCanCos )
            {
                CDTables.rootJson["tables"]["user"]["player"]["currentDungeonCos"].AsInt = 0;
                CDTables.rootJson["tables"]["user"]["eventInfo"]["eventStep1"]["cosRelease"].AsBool = true;

                // The costume panel and player costume views are refreshed after the reset so they
                // show costume 0.
                costumePanelInit();
                playerCosUpdate(0);
                playerCosFreeViewUpdate(0);
            }
        }

        if ( diffDay > 6 )
        {
            // A start time of 0 would make diffDay huge. This guard stops an unset start from
            // ending the step; in that case the day and countdown are simply left unchanged.
            if ( tableStartSec > 0 )
            {
                tableRoot["end"].AsBool = true;
                eventMgr.instance.eventStepUp();
            }
        }
        else
        {
            // Seconds left in the current day: one day minus the seconds already spent in it. The
            // label is written to whichever transform the last popup refresh stored in
            // eventRemainTimeTr.
            eventMgr.instance.eventStep1remainSec = dayToSec - (diffSec - (diffDay * dayToSec));
            eventMgr.instance.eventStep1Day = diffDay;

            string strTemp = string.Format("{0}:{1}",
                                            stringMgr.instance.getJsonToStringData("remainTime"), 
                                            getStringTime3(eventMgr.instance.eventStep1remainSec));
            gameObjectSetMgr.instance.setGameObjectLabel(eventRemainTimeTr, strTemp);
        }
    }

    /// <summary>
    /// Finds which of three daily windows of event step 2 is running and shows its countdown. It
    /// ends the step once the third day's end time has passed. It returns true when the running
    /// day's count is still below the limit.
    /// </summary>
    private bool eventPopupCompleteCheck2()
    {
        string codeStr = "/DB/tables/user/eventInfo/eventStep2";
        JSONNode tableRoot = CDTables.instance.GetData(codeStr.Substring(4));

        codeStr = "/DB/eventInfo/eventStepInfo2/fellowLimitCount/value";
        JSONNode limitRoot = CDTables.instance.GetData(codeStr.Substring(4));

        bool isEventComplete = false;

        int dayCount1 = tableRoot["dayCount1"].AsInt;
        int dayEndSec1 = tableRoot["eventEndDay1Sec"].AsInt;

        int dayCount2 = tableRoot["dayCount2"].AsInt;
        int dayEndSec2 = tableRoot["eventEndDay2Sec"].AsInt;

        int dayCount3 = tableRoot["dayCount3"].AsInt;
        int dayEndSec3 = tableRoot["eventEndDay3Sec"].AsInt;

        int diffSec1 = 0;
        int diffSec2 = 0;
        int diffSec3 = 0;
        int sendSec = 0;

        int step = 0;

        int localSec = LOCAL_SECOND;

        diffSec1 = dayEndSec1 - localSec;
        // A day is running when its end time lies between now and eventTimeDay seconds ahead,
        // inclusive. Days are tested in order 1, 2, 3, so if windows overlap the later day wins
        // both step and sendSec.
        if (diffSec1 <= globalGameData.eventTimeDay && diffSec1 >= 0) 
        { 
            sendSec = diffSec1;
            step = 1;
        }
        
        diffSec2 = dayEndSec2 - localSec;
        if ( diffSec2 <= globalGameData.eventTimeDay && diffSec2 >= 0 )
        {
            sendSec = diffSec2;
            step = 2;
        }

        diffSec3 = dayEndSec3 - localSec;
        if ( diffSec3 <= globalGameData.eventTimeDay && diffSec3 >= 0 )
        {
            sendSec = diffSec3;
            step = 3;
        }

        // Step 4 means day 3 has a stored end time that is already past, which overrides any
        // window match. With no match and no past day-3 end, step stays 0 and sendSec 0.
        if ( dayEndSec3 > 0 && diffSec3 < 0 )
        {   
            step = 4;
        }

        int limitCount = limitRoot.AsInt;

        if ( step == 1 )
        {
             // Example: with step 2, a dayCount2 of 4 and a limit of 5, the method returns true; a
             // count of 5 or more returns false. For steps 0 and 4 it returns false.
             if ( dayCount1 < limitCount )
             {
                 isEventComplete = true;
             }
        }
        else if( step == 2 )
        {
            if ( dayCount2 < limitCount )
            {
                isEventComplete = true;
            }
        }
        else if( step == 3 )
        {
            if ( dayCount3 < limitCount )
            {
                isEventComplete = true;
            }
        }
       
        // The end flag makes this run once: later calls see end = true and skip both the hide and
        // eventStepUp.
        if ( step >= 4 && !tableRoot["end"].AsBool )
        {
            if ( eventRemainTimeTr != null )
            {
                eventRemainTimeTr.gameObject.SetActive(false);
            }

            tableRoot["end"].AsBool = true;
            eventMgr.instance.eventStepUp();
        }

        if ( eventRemainTimeTr != null )
        {
            string strDay = stringMgr.instance.getJsonToStringData("dayText");
            string strRemain = stringMgr.instance.getJsonToStringData("remainTime");
            string strTime = getStringTime4(sendSec);
            // Label is the day number, dayText, remainTime and the time, e.g. "2" + dayText + " "
            // + remainTime + " " + time. It is written even after the label was hidden for step 4.
            string strTemp = string.Format("{0}{1} {2} {3}", step, strDay, strRemain, strTime);
            gameObjectSetMgr.instance.setGameObjectLabel(eventRemainTimeTr, strTemp);
        }

        return isEventComplete;
    }

    /// <summary>
    /// Manages the end of the step-3 sale event. It first ensures start and end flags exist. Once
    /// the event has started and its end time has passed, it marks both rewards ready, stores half
    /// of the user's cash and mileage as the reward amounts, and redraws the popup.
    /// </summary>
    private void eventPopupCompleteCheck3()
    {
        string codeStr = "/DB/tables/user/eventInfo/eventStep3";
        JSONNode root = CDTables.instance.GetData(codeStr.Substring(4));

        if ( root["start"] == null)
        {
            // Both flags are created as false when start is missing, so the test below reads a
            // defined value on first use.
            JSONClass objRoot = root.AsObject;
            objRoot["start"].AsBool = false;
            objRoot["end"].AsBool = false;
        }

        //판매 이벤트 체크
        if ( CDTables.rootJson["tables"]["user"]["eventInfo"]["eventStep3"]["start"].AsBool &&
             !CDTables.rootJson["tables"]["user"]["eventInfo"]["eventStep3"]["end"].AsBool )
        {
            codeStr = "/DB/tables/user";
            JSONNode userRoot = CDTables.instance.GetData(codeStr.Substring(4));

            int eventEndSec = 0;
            int localSec = LOCAL_SECOND;   
            int tableEndSec = root["eventEndDaySec"].AsInt;
            bool isEndDate = false;

            eventEndSec = tableEndSec - localSec;

            if ( eventEndSec <= 0 )
            {
                isEndDate = true;
            }

            int diffCashMile = 0;
            int tableCash = userRoot["cash"].AsInt;
            int tableMileage= userRoot["mileage"].AsInt;
            
            if ( isEndDate )
            {
                // Both states become 1 (ready), which lets updateEventPopStep3 show both gift
                // buttons until one is taken.
                CDTables.rootJson["tables"]["user"]["eventInfo"]["eventStep3"]["mileageState"].AsInt = 1;
                CDTables.rootJson["tables"]["user"]["eventInfo"]["eventStep3"]["cashState"].AsInt = 1;
                
                // end is set before updateEventPopStep3 is called, because that method calls this
                // one again and would otherwise re-enter this block.
                root["end"].AsBool = true;
                
                // Halves use integer division, e.g. cash 1001 stores 500. These stored values are
                // what the popup shows after the end date.
                diffCashMile = tableCash / 2;
                root["cash"].AsInt = diffCashMile;
                
                diffCashMile = tableMileage / 2;
                root["mileage"].AsInt = diffCashMile;

                updateEventPopStep3();
            }
        }
    }

    /// <summary>
    /// Rewrites the step-3 countdown label, then runs the step-3 end check. The label is whichever
    /// transform the last popup refresh stored in eventRemainTimeTr, and the time may be zero or
    /// negative once the end has passed.
    /// </summary>
    private void eventStep3Time()
    {
        string codeStr = "/DB/tables/user/eventInfo/eventStep3";
        JSONNode root = CDTables.instance.GetData(codeStr.Substring(4));

        int eventEndSec = 0;
        int localSec = LOCAL_SECOND;   
        int tableEndSec = root["eventEndDaySec"].AsInt;
        eventEndSec = tableEndSec - localSec;

        string strTemp = stringMgr.instance.getJsonToStringData("eventHelp13");
        string strDate = getStringTime4(eventEndSec);
        string strTemp2 = string.Format("{0} {1}", strTemp, strDate);
        gameObjectSetMgr.instance.setGameObjectLabel(eventRemainTimeTr, strTemp2);

        // Running the check after the label update lets an end time that has just passed switch
        // the popup to its finished state in the same call.
        eventPopupCompleteCheck3();
    }
    #endregion

    /// <summary>
    /// Sets up one reward button made of three child buttons, waitBtn, giftBtn and completeBtn, and
    /// gives each a localized label. Each flag controls one child on its own, so any combination,
    /// including none or several, can be visible at once.
    /// </summary>
    private void eventRewardBtnInit(Transform tr, bool wait, bool gift, bool complete)
    {
        Transform btnWait = tr.FindChild("waitBtn");
        Transform btnGift = tr.FindChild("giftBtn");
        Transform btnComplete = tr.FindChild("completeBtn");
        
        Transform label1 = btnWait.FindChild("label");
        Transform label2 = btnGift.FindChild("label");
        Transform label3 = btnComplete.FindChild("label");

        string strTemp = string.Empty;
        string strTemp2 = string.Empty;
        string strTemp3 = string.Empty;
        string strTemp4 = string.Empty;

        strTemp = stringMgr.instance.getJsonToStringData("connectRewardBtn1");
        strTemp2 = stringMgr.instance.getJsonToStringData("connectRewardBtn2");
        strTemp3 = stringMgr.instance.getJsonToStringData("connectRewardBtn3");
        strTemp4 = stringMgr.instance.getJsonToStringData("connectRewardBtn4");
        // Wait shows connectRewardBtn4, gift connectRewardBtn1 and complete connectRewardBtn3.
        // Callers such as updateEventPopStep2 overwrite the complete label afterwards.
        gameObjectSetMgr.instance.setGameObjectLabel(label1, strTemp4);
        gameObjectSetMgr.instance.setGameObjectLabel(label2, strTemp);
        gameObjectSetMgr.instance.setGameObjectLabel(label3, strTemp3);
        
        btnWait.gameObject.SetActive(wait);
        btnGift.gameObject.SetActive(gift);
        btnComplete.gameObject.SetActive(complete);
    }
}
