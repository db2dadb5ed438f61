/*
 * Posts JSON requests to a remote service through the DsHttpsObject singleton and applies each
 * reply to the shared CDTables.rootJson user table, the save file and the game UI. Each request
 * method builds a payload, usually shows the loading overlay, and passes a matching Result handler
 * as the callback. That handler hides the overlay and parses the reply. On an empty reply it looks
 * up the error by request id, calls Application.Quit on status 403 and then shows a network
 * message. Fields such as _pause, _userSave, _userLoad, _expCompare and fb carry a request's
 * options to its handler, so a newer request of the same kind overwrites them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.SceneManagement;
using Mad;
using DMSimpleJSON;

public class CDnetworkMgr : MonoBehaviour
{
    /// <summary>
    /// These are the same endpoint, service name and key that IAPMgr hands to MadIAP; here init
    /// passes them to DsHttpsObject.
    /// </summary>
    private const string url = "https://api.game-server.example";
    private const int ivSize = 32;
    private const string serviceName = "daeri";
    private const string daeriKey = "YOUR_SERVICE_KEY";

    /// <summary>
    /// Set by the first Awake or by the instance getter, whichever runs first.
    /// </summary>
    static CDnetworkMgr _instance;

    /// <summary>
    /// Seconds counted by timeoutCheck; once past 5 it is reset to 0 and the overlay is hidden.
    /// </summary>
    private int loadingTimeout = 0;
    private bool fb = false;
    /// <summary>
    /// _userLoad and _expCompare hold the arguments of requsetGetUserData until ResultGetUserData
    /// reads them.
    /// </summary>
    private bool _userLoad = false;
    private bool _expCompare = false;
    /// <summary>
    /// Set by requsetSetUserData whenever it shows the overlay; ResultSetUserData clears it after
    /// showing the save-complete message.
    /// </summary>
    private bool _userSave = false;
    /// <summary>
    /// True when requsetGetServerTime was called with pause, which skips the overlay and makes the
    /// reply call the game manager's restart methods.
    /// </summary>
    private bool _pause = false;

    /// <summary>
    /// These three hold the first mail from ResultGetMailList until requsetConfirmMail and
    /// ResultConfirmMail use them.
    /// </summary>
    private string mailMessage = string.Empty;
    private string mailId = string.Empty;
    private JSONNode mailItem = null;
    StringBuilder reqStr = new StringBuilder();

    public static CDnetworkMgr instance
    {
        get
        {
            // Lazy creation means callers get a manager even when none was placed in the scene.
            if (_instance == null)
            {
                _instance = new GameObject("CDnetworkMgr", typeof(CDnetworkMgr)).GetComponent<CDnetworkMgr>();
                _instance.init();
            }
            return _instance;
        }
    }

    /// <summary>
    /// Only the first instance to wake becomes the singleton; later copies keep running but are
    /// never returned by instance.
    /// </summary>
    void Awake()
    {
        if (_instance == null)
        {
            _instance = this;
            _instance.init();
        }
    }

    /// <summary>
    /// Sets the service address, name and key, a TIME_OUT of 5000 and the check settings on
    /// DsHttpsObject, which every RequestPost relies on.
    /// </summary>
    void init()
    {
        DsHttpsObject.Instance.setDaeriService(url, serviceName, daeriKey);
        DsHttpsObject.Instance.TIME_OUT = 5000;
        DsHttpsObject.Instance.setCheckApply(false);
        DsHttpsObject.Instance.setTestCheckKey("YOUR_CHECK_KEY");
    }

    //기본 코드 서버연결해서 사용
    /// <summary>
    /// Request Post
    /// </summary>
    private void RequestPost(string daeriFuncName, string reqData, DsHttpsObject.ResponseDelegate responseDelegate)
    {
        // Replies arrive later through responseDelegate, so code after a request call never sees
        // that request's result.
        DsHttpsObject.Instance.post(daeriFuncName, reqData, responseDelegate);
    }
    
    //기본 코드 테스트
    #region cryptTest
    //DLL다리 통신과 서버통신으로 정상적으로 접근 할 수 있는지 점검

    //Request Json Format class
    //cryptTest함수에서 필요한 json타입으로 입력. 
    public class CryptTestRequest
    {
        public string testStr;          //Test String
        public int testInt;             //Test Int
        public double testDouble;       //Test Double
    }

    /// <summary>
    /// Send Request Message
    /// </summary>
    private void requestDaeriCryptTest()
    {
        // Dictionary<string, object> --> Json String 패킷화
        IDictionary<string, object> request = new Dictionary<string, object>();
        // These fixed sample values fill the three fields described by CryptTestRequest.
        request["testStr"] = "Test";
        request["testInt"] = 1234;
        request["testDouble"] = 1234.1234;
        string req = MadUtil.instance.jsonStrToJsonObj(request);//request에 담겨 있는 사전형 자료형을 json String형태로 변환

        RequestPost("cryptTest", req, new DsHttpsObject.ResponseDelegate(Result));

    }

    //Response Json Format class
    //cryptTest함수 응답값
    public class CryptTestResponse
    {
        public bool success;                    //성공 여부, success == true, 문제 없음, success == false 문제 있음. 응답실패팝업 처리
        public CryptTestRequest detail;         //양식에 대한 자세한 항목 DevConsole참고
    }
    /// <summary>
    /// Receive Response Message
    /// </summary>
    /// <param name="id">request id, used for handling error</param>
    /// <param name="resJson">response Json String, if response is null, It is network error</param>
    public void Result(int id, string resJson)
    {
        //resJson null 체크
        if (resJson != null && resJson.Length > 0)
        {
            // C#의 class를 선언하여 처리하는 방식
            CryptTestResponse res = MadUtil.instance.jsonObjToJsonStr<CryptTestResponse>(resJson);
            
            //success == false 실패 응했을 때
            if (res.success == false)
            {
                String failMsg = "success : " + res.success;
                NotiPopup.create("응답실패", failMsg, () =>
                {

                });
            }
            //success == true 성공 응답시
            else
            {
                // Builds one line per detail field, for example "testInt : 1234".
                String successMsg = "testStr : " + res.detail.testStr + "\n"
                                + "testInt : " + res.detail.testInt + "\n"
                                + "testDouble : " + res.detail.testDouble + "\n";

                NotiPopup.create("응답성공", successMsg, () =>
                {

                });
            }


        }
        else
        {
            // A null or empty reply means the request itself failed, and getError(id) returns the
            // stored error whose msg is shown.
            DsHttpsObject.HttpRequestError error = DsHttpsObject.Instance.getError(id);
            NotiPopup.create("응답실패", error.msg, () =>
            {
                
            });
        }
    }
    #endregion


    //서버 연결은한 상태로 test코드
    #region GameMethod
    public void networkLoading(bool view)
    {
        // The overlay is found as a child named loading under the root-level object named root; if
        // either one is missing, the call does nothing.
        GameObject parentObject = GameObject.Find("/root");
        if (parentObject)
        {
            Transform loadingTr = parentObject.transform.FindChild("loading");
            if (loadingTr != null)
                loadingTr.gameObject.SetActive(view);
        }
    }

    /// <summary>
    /// The counter rises before each one-second wait. Starting from 0, the sixth pass leaves it at
    /// 6, which is greater than 5, so the coroutine resets it, hides the overlay and ends after
    /// about six seconds.
    /// </summary>
    IEnumerator timeoutCheck()
    {
        while (true)
        {
            loadingTimeout++;
            yield return new WaitForSeconds(1.0f);
            if (loadingTimeout > 5)
            {
                loadingTimeout = 0;
                networkLoading(false);
                break;
            }
        }
    }


    /// <summary> 서버시간 가져오기 </summary>
    public void requsetGetServerTime(bool pause = false)
    {
        // With pause set, the overlay stays hidden and a successful reply also calls
        // currentTimeReStart and noConnectResult.
        _pause = pause;
        if (!_pause)
        {
            networkLoading(true);
        }
        // The request body is an empty JSON object.
        RequestPost("getCurrentTime", "{}", new DsHttpsObject.ResponseDelegate(ResultGetServerTime));
    }

    public void ResultGetServerTime(int id, string resJson)
    {
        // The overlay is hidden even in the pause case, where it was never shown.
        networkLoading(false);
        if (resJson != null && resJson.Length > 0)
        {
            JSONNode rNode = JSON.Parse(resJson);
            if (rNode == null) return;

            // resultTime is the server's currentTime minus the lastConnectTime stored by the
            // previous saveCurrentTime, for example 1500 - 1200 = 300. It must be read before
            // saveCurrentTime on the next line overwrites lastConnectTime.
            CDTables.rootJson["tables"]["user"]["resultTime"].AsInt = (rNode["currentTime"].AsInt - CDTables.rootJson["tables"]["user"]["lastConnectTime"].AsInt);
            saveCurrentTime(rNode["currentTime"].Value);

            if (_pause)
            {
                gameMgr.instance.currentTimeReStart();
                gameMgr.instance.noConnectResult();
            }
        }
        else
        {
            DsHttpsObject.HttpRequestError error = DsHttpsObject.Instance.getError(id);
            if (error.reqStatusCode == 403)
            {
                //강제종료
                Application.Quit();
            }

            String networkMsg = stringMgr.instance.getJsonToStringData("networkError");
            gameMgr.instance.systemMessage(networkMsg, 1f);
        }
    }

    /// <summary> 공지사항 가져오기 </summary>
    public void requsetGetAdminNotice()
    {
        // Clearing the array first means a failed or unsuccessful reply leaves devnoteArray null
        // instead of keeping the old list.
        gameMgr.instance.devnoteArray = null;
        networkLoading(true);
        RequestPost("getAdminNotice", "{}", new DsHttpsObject.ResponseDelegate(ResultGetAdminNotice));
    }

    public void ResultGetAdminNotice(int id, string resJson)
    {
        networkLoading(false);
        if (resJson != null && resJson.Length > 0)
        {
            JSONNode rNode = JSON.Parse(resJson);
            if (rNode == null) return;

            if(rNode["success"].AsBool)
            {
                gameMgr.instance.devnoteArray = rNode["comments"].AsArray;
            }
        }
        else
        {
            DsHttpsObject.HttpRequestError error = DsHttpsObject.Instance.getError(id);
            if (error.reqStatusCode == 403)
            {
                //강제종료
                Application.Quit();
            }

            String networkMsg = stringMgr.instance.getJsonToStringData("networkError");
            gameMgr.instance.systemMessage(networkMsg, 1f);
        }
    }

    /// <summary> 게스트 아이디 받기 </summary>
    public void requestGetGuestID()
    {
        networkLoading(true);
        RequestPost("getGuestID", "{}", new DsHttpsObject.ResponseDelegate(ResultGetUestID));
    }

    public void ResultGetUestID(int id, string resJson)
    {
        networkLoading(false);
        if (resJson != null && resJson.Length > 0)
        {
            JSONNode rNode = JSON.Parse(resJson);
            if (rNode == null) return;

            //success == true 성공 응답시
            if (rNode["success"].AsBool)
            {
                // The server's guestID replaces the local id and is written by fileSave before
                // onGpgLogin is called.
                string resId = rNode["guestID"].Value;
                CDTables.rootJson["tables"]["user"]["id"] = resId;
                saveCurrentTime(rNode["currentTime"].Value);

                fileMgr.instance.fileSave();

                CDsocial.instance.onGpgLogin();
            }
        }
        else
        {
            DsHttpsObject.HttpRequestError error = DsHttpsObject.Instance.getError(id);
            if (error.reqStatusCode == 403)
            {
                //강제종료
                Application.Quit();
            }

            String networkMsg = stringMgr.instance.getJsonToStringData("networkError");
            gameMgr.instance.systemMessage(networkMsg, 1f);
        }
    }

    /// <summary> 계정 연결  </summary>
    public void requestAccountLink(String type, String id)
    {
        // The payload always carries the current user id and accountKey. Only the matching
        // <type>_id and empty <type>_info pair is added for gc, gp or fb, and any other type sends
        // neither.
        JSONClass jsonObj = new JSONClass();
        jsonObj["id"] = CDTables.rootJson["tables"]["user"]["id"];
        jsonObj["accountKey"] = type;
        // Reset here so that a flag left from an earlier fb link cannot reach this request's
        // reply.
        fb = false;

        if (type.Equals("gc"))
        {
            jsonObj["gc_id"] = id;
            jsonObj["gc_info"] = string.Empty;
        }
        else if (type.Equals("gp"))
        {
            jsonObj["gp_id"] = id;
            jsonObj["gp_info"] = string.Empty;
        }
        else if (type.Equals("fb"))
        {
            jsonObj["fb_id"] = id;
            jsonObj["fb_info"] = string.Empty;
            // This flag remembers that the link was Facebook until the reply arrives. It is
            // cleared after a successful reply, and by the next link request if this one fails.
            fb = true;
        }

        networkLoading(true);
        RequestPost("accountLink", jsonObj.ToString(), new DsHttpsObject.ResponseDelegate(ResultrequestAccountLink));
    }

    public void ResultrequestAccountLink(int id, string resJson)
    {
        networkLoading(false);
        if (resJson != null && resJson.Length > 0)
        {
            JSONNode rNode = JSON.Parse(resJson);
            if (rNode == null) return;

            // info selects the outcome in the switch below; it is read before success is checked
            // but used only when success is true.
            int linkResult = rNode["info"].AsInt;

            //success == true 성공 응답시
            if (rNode["success"].AsBool)
            {
                string resId = rNode["id"].Value;
                saveCurrentTime(rNode["currentTime"].Value);
                int fbCheck = 0;

                // Outcomes 0 and 1 change state. Codes 2 to 5 only show their number, for example
                // "Error Code : 3", and any other value does nothing beyond the save below.
                switch (linkResult)
                {
                    // The server kept the same id, so local data is uploaded afterwards with
                    // requsetSetUserData(true), which also shows the overlay and the save-complete
                    // message.
                    case 0:
                        //호출자의 id와 계정연결할 id가 동일할 때
                        achievementMgr.instance.completeCheck();
                        globalGameData.loadGusetID = true;
                        if (fb)
                        {
                            fbCheck = PlayerPrefs.GetInt(globalGameData.fbLogin);
                            if (fbCheck == 0)
                            {
                                PlayerPrefs.SetInt(globalGameData.fbLogin, 1);
                                PlayerPrefs.Save();
                            }
                        }
                        
                            // This block runs for every case 0 reply, but it sets gpgLogin only
                            // for non-fb links whose flag is still 0.
                            fbCheck = PlayerPrefs.GetInt(globalGameData.gpgLogin);
                            if (fbCheck == 0 && fb == false)
                            {
                                PlayerPrefs.SetInt(globalGameData.gpgLogin, 1);
                                PlayerPrefs.Save();
                            }
                        
                        requsetSetUserData(true);
                        break;
                    // The server's id replaces the local one. For non-fb links, gpgLogin is set
                    // even if it is already 1, and the server copy is fetched with
                    // requsetGetUserData(false, false), which then replaces the local table.
                    case 1:
                        //호출자의 id로 생성된적이 없을 때
                        CDTables.rootJson["tables"]["user"]["id"] = resId;
                        if (fb)
                        {
                            fbCheck = PlayerPrefs.GetInt(globalGameData.fbLogin);
                            if (fbCheck == 0)
                            {
                                PlayerPrefs.SetInt(globalGameData.fbLogin, 1);
                                PlayerPrefs.Save();
                            }
                        }
                        
                            fbCheck = PlayerPrefs.GetInt(globalGameData.gpgLogin);
                            if (fb==false)
                            {
                                PlayerPrefs.SetInt(globalGameData.gpgLogin, 1);
                                PlayerPrefs.Save();
                                requsetGetUserData(false, false);
                            }
                        
                        break;
                    case 2:
                        gameMgr.instance.systemMessage(string.Format("Error Code : {0}", linkResult), 1f);
                        break;
                    case 3:
                        gameMgr.instance.systemMessage(string.Format("Error Code : {0}", linkResult), 1f);
                        break;
                    case 4:
                        gameMgr.instance.systemMessage(string.Format("Error Code : {0}", linkResult), 1f);
                        break;
                    case 5:
                        //다른 계정으로 게임이 종료되어서 로그인을 시도할 때
                        gameMgr.instance.systemMessage(string.Format("Error Code : {0}", linkResult), 1f);
                        break;

                }
                // Cleared only after a successful reply; the save below runs for every success,
                // including codes 2 to 5.
                fb = false;
                fileMgr.instance.fileSave();
            }
        }
        else
        {
            DsHttpsObject.HttpRequestError error = DsHttpsObject.Instance.getError(id);
            if (error.reqStatusCode == 403)
            {
                //강제종료
                Application.Quit();
            }

            String networkMsg = stringMgr.instance.getJsonToStringData("networkError");
            gameMgr.instance.systemMessage(networkMsg, 1f);
        }
    }

    /// <summary> 유저 데이터 입력 </summary>
    public void requsetSetUserData(bool loading = false)
    {
        // When loading is true, it both shows the overlay and, through _userSave, requests the
        // save-complete message on success.
        _userSave = loading;
        networkLoading(loading);

        String dataTable = "/DB/tables/user";

        // Substring(4) drops the leading "/DB/", so GetData receives "tables/user".
        JSONNode data = CDTables.instance.GetData(dataTable.Substring(4));
        JSONClass jsonData = new JSONClass();
        // The whole user table is sent under the userData key.
        jsonData["userData"] = data;

        RequestPost("setUserData", jsonData.ToString(), new DsHttpsObject.ResponseDelegate(ResultSetUserData));
    }

    public void ResultSetUserData(int id, string resJson)
    {
        networkLoading(false);
        if (resJson != null && resJson.Length > 0)
        {
            JSONNode rNode = JSON.Parse(resJson);
            if (rNode == null) return;

            //success == true 성공 응답시
            if (rNode["success"].AsBool)
            {
                Debug.Log(rNode["info"].AsInt);
                saveCurrentTime(rNode["currentTime"].Value);
                // Each gameMgr use in this handler is null-checked, so time stamping and fileSave
                // still run without a game manager.
                if (gameMgr.instance != null)
                    gameMgr.instance.hotTimeCheck();

                if (_userSave)
                {
                    _userSave = false;
                    if (gameMgr.instance != null)
                        gameMgr.instance.systemMessage(stringMgr.instance.getJsonToStringData("saveComplete"), 3f);
                }
                fileMgr.instance.fileSave();
            }
            //success == false 실패 응했을 때
            else
            {
                if (gameMgr.instance != null)
                    gameMgr.instance.systemMessage(string.Format("CDnetworkTest ResultSetUserData Error Info : {0}", rNode["info"].AsInt), 5);
            }
        }
        else
        {
            DsHttpsObject.HttpRequestError error = DsHttpsObject.Instance.getError(id);
            if (error.reqStatusCode == 403)
            {
                //강제종료
                Application.Quit();
            }

            String networkMsg = stringMgr.instance.getJsonToStringData("networkError");
            if(gameMgr.instance != null)
                gameMgr.instance.systemMessage(networkMsg, 1f);
        }
    }

    /// <summary> 유저 정보 받기 </summary>
    public void requsetGetUserData(bool userLoad = false, bool expCompare = false)
    {
        networkLoading(true);
        _userLoad = userLoad;
        _expCompare = expCompare;
        string id = CDTables.rootJson["tables"]["user"]["id"].Value;

        JSONClass jsonData = new JSONClass();
        jsonData["userId"] = id;

        RequestPost("getUserData", jsonData.ToString(), new DsHttpsObject.ResponseDelegate(ResultGetUserData));
    }

    public void ResultGetUserData(int id, string resJson)
    {
        networkLoading(false);
        if (resJson != null && resJson.Length > 0)
        {
            JSONNode rNode = JSON.Parse(resJson);
            if (rNode == null) return;

            //success == true 성공 응답시
            if (rNode["success"].AsBool)
            {
                // A relic array in the server copy is swapped for the local relic data before the
                // copy replaces the local table. Per the comment below, relic cubes are not taken
                // from the server.
                JSONArray relic = rNode["userData"]["relic"].AsArray;

                // 유물가챠 큐브는 서버에서 받아오지 않는다
                if (relic != null)
                {
                    rNode["userData"]["relic"] = CDTables.rootJson["tables"]["user"]["relic"];
                }

                // With expCompare, the server copy is only compared. A higher server exp, for
                // example 1200 against a local 1000, sets saveBtnLock; equal or lower values do
                // nothing, and no local data changes.
                long curExp = CDTables.rootJson["tables"]["user"]["player"]["exp"].AsLong;
                if (_expCompare)
                {
                    long saveExp = rNode["userData"]["player"]["exp"].AsLong;
                    if (saveExp > curExp)
                    {
                        gameMgr.instance.saveBtnLock = true;
                    }
                }
                else
                {
                    // Otherwise the server copy, with relic swapped above, replaces the whole
                    // local user table and startGame is forced to true.
                    CDTables.rootJson["tables"]["user"] = rNode["userData"];
                    CDTables.rootJson["tables"]["user"]["startGame"].AsBool = true;

                    if (_userLoad)
                    {
                        // Loads requested with userLoad record LOCAL_SECOND in dataLoadCoolTime.
                        CDTables.rootJson["tables"]["user"]["dataLoadCoolTime"].AsInt = gameMgr.instance.LOCAL_SECOND;
                    }
                    // saveCurrentTime writes into the new table, so it has to run after the
                    // replacement.
                    saveCurrentTime(rNode["currentTime"].Value);

                    fileMgr.instance.fileSave();

                    // In the title scene the load finishes in place; from any other scene the
                    // title scene is loaded.
                    if (globalGameData.mainTitleScene)
                    {
                        achievementMgr.instance.completeCheck();
                        globalGameData.loadGusetID = true;
                    }
                    else if (globalGameData.mainTitleScene == false)
                    {
                        SceneManager.LoadScene("mainTitle");
                    }
                }
            }
            else
            {
                gameMgr.instance.systemMessage(string.Format("CDnetworkTest ResultGetUserData Error Info : {0}", rNode["info"].AsInt), 5);
            }
        }
        else
        {
            DsHttpsObject.HttpRequestError error = DsHttpsObject.Instance.getError(id);
            if (error.reqStatusCode == 403)
            {
                //강제종료
                Application.Quit();
            }

            String networkMsg = stringMgr.instance.getJsonToStringData("networkError");
            gameMgr.instance.systemMessage(networkMsg, 1f);
        }
    }

    /// <summary> 쿠폰체크 요청 </summary>
    public void requsetConfirmCoupon(String coupon)
    {
        networkLoading(true);
        string id = CDTables.rootJson["tables"]["user"]["id"].Value;

        JSONClass jsonData = new JSONClass();
        jsonData["userId"] = id;
        jsonData["coupon"] = coupon;

        RequestPost("confirmCoupon", jsonData.ToString(), new DsHttpsObject.ResponseDelegate(ResultConfirmCoupon));
    }

    public void ResultConfirmCoupon(int id, string resJson)
    {
        networkLoading(false);
        if (resJson != null && resJson.Length > 0)
        {
            JSONNode rNode = JSON.Parse(resJson);
            if (rNode == null) return;

            JSONNode jNode = null;
            // detail is a result code on both paths: 0 on success hands the reward to
            // getMailComplete, 1 and 2 show couponFail1, 3 shows couponFail2, and any other code
            // shows nothing.
            int rNum = rNode["detail"].AsInt;
            //success == true 성공 응답시
            if (rNode["success"].AsBool)
            {
                int errorNum = rNum;
                switch (errorNum)
                {
                    case 0:
                        //서버 콘솔에서 보상 지급 처리한 경우
                        jNode = rNode["item"];
                        // The reward goes through the same completion path as mail, but with an
                        // empty message and true as the third argument, where mail passes false.
                        gameMgr.instance.getMailComplete(jNode, string.Empty, true);
                        break;
                }
            }
            //success == false 실패 응했을 때
            else
            {
                //쿠폰존에 존재하지 않는 쿠폰을 입력한 경우
                switch (rNum)
                {
                    case 1:
                        gameMgr.instance.loadNoticePopupPrefab(stringMgr.instance.getJsonToStringData("couponFail1"), null);
                        break;

                    //이미 보상을 지급한 경우
                    case 2:
                        gameMgr.instance.loadNoticePopupPrefab(stringMgr.instance.getJsonToStringData("couponFail1"), null);
                        break;

                    //쿠폰 유효기간이 지난 경우
                    case 3:
                        gameMgr.instance.loadNoticePopupPrefab(stringMgr.instance.getJsonToStringData("couponFail2"), null);
                        break;
                }
            }

            //일단 저장을 해줘봅시다~
            fileMgr.instance.fileSave();
        }
        else
        {
            DsHttpsObject.HttpRequestError error = DsHttpsObject.Instance.getError(id);
            if (error.reqStatusCode == 403)
            {
                //강제종료
                Application.Quit();
            }

            String networkMsg = stringMgr.instance.getJsonToStringData("networkError");
            gameMgr.instance.systemMessage(networkMsg, 1f);
        }
    }

    /// <summary> 우편 요청 </summary>
    public void requsetGetMailList()
    {
        // Asks for one mail from page 1; no overlay is shown here, although ResultGetMailList
        // still hides it.
        string id = CDTables.rootJson["tables"]["user"]["id"].Value;

        JSONClass jsonData = new JSONClass();
        jsonData["userId"] = id;
        //요청 메일 수
        jsonData["listCount"].AsInt = 1;
        //요청 페이지
        jsonData["page"].AsInt = 1;

        RequestPost("getMailList", jsonData.ToString(), new DsHttpsObject.ResponseDelegate(ResultGetMailList));
    }

    public void ResultGetMailList(int id, string resJson)
    {
        networkLoading(false);
        if (resJson != null && resJson.Length > 0)
        {
            JSONNode rNode = JSON.Parse(resJson);
            if (rNode == null) return;

            // Only the first mail is kept; a missing or empty result array ends the chain
            // silently.
            JSONArray mailList = rNode["result"].AsArray;
            if (mailList != null && mailList.Count > 0)
            {
                mailMessage = mailList[0]["message"].Value;
                mailId = mailList[0]["mailId"].Value;
                mailItem = mailList[0]["item"];
                // Confirms that mail immediately, using the fields just stored.
                requsetConfirmMail();
            }
        }
        else
        {
            DsHttpsObject.HttpRequestError error = DsHttpsObject.Instance.getError(id);
            if (error.reqStatusCode == 403)
            {
                //강제종료
                Application.Quit();
            }

            String networkMsg = stringMgr.instance.getJsonToStringData("networkError");
            gameMgr.instance.systemMessage(networkMsg, 1f);
        }
    }

    /// <summary> 우편 수령 요청 </summary>
    public void requsetConfirmMail()
    {
        JSONClass jsonData = new JSONClass();
        jsonData["mailId"] = mailId;
        // Every confirm request sends isDel as true.
        jsonData["isDel"].AsBool = true;

        RequestPost("confirmMail", jsonData.ToString(), new DsHttpsObject.ResponseDelegate(ResultConfirmMail));
    }

    public void ResultConfirmMail(int id, string resJson)
    {
        networkLoading(false);
        if (resJson != null && resJson.Length > 0)
        {
            JSONNode rNode = JSON.Parse(resJson);
            if (rNode == null) return;

            //success == true 성공 응답시
            if (rNode["success"].AsBool)
            {
                // Uses mailItem and mailMessage stored from the list reply; afterwards only
                // mailMessage is reset.
                gameMgr.instance.getMailComplete(mailItem, mailMessage, false);
                mailMessage = string.Empty;
            }
        }
        else
        {
            DsHttpsObject.HttpRequestError error = DsHttpsObject.Instance.getError(id);
            if (error.reqStatusCode == 403)
            {
                //강제종료
                Application.Quit();
            }

            String networkMsg = stringMgr.instance.getJsonToStringData("networkError");
            gameMgr.instance.systemMessage(networkMsg, 1f);
        }
    }
    #endregion

    //현재 시간 저장
    private void saveCurrentTime(string timeStr)
    {
        // Keeps the server's time string, which ResultGetServerTime subtracts from the next
        // currentTime.
        CDTables.rootJson["tables"]["user"]["lastConnectTime"] = timeStr;

        // The local clock is packed as decimal digits, with the date and time joined by "_". The
        // time part has no zero padding, so 9:05:07 becomes 90507 and 0:00:05 becomes 5.
        int date = DateTime.Now.Year * 10000 + DateTime.Now.Month * 100 + DateTime.Now.Day;
        int time = DateTime.Now.Hour * 10000 + DateTime.Now.Minute * 100 + DateTime.Now.Second;
        string dateTime = date + "_" + time;

        CDTables.rootJson["tables"]["user"]["lastConnectTimeUser"] = dateTime;
    }
}
