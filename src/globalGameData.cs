using UnityEngine;

public class globalGameData
{
	public enum languageType {
		/// <summary>
		/// kr is pinned to 1, so every later language counts up from it (en is 2, fr is 9); a
		/// stored value of 0 matches no member and getLanguage falls back to "kr".
		/// </summary>
		kr = 1,
		en,
		jp,
		cn,
		tw,
		es,
		de,
		id,
		fr
	}
	
	/// <summary>
	/// Each member's value is the price in won, not an index, so two products with the same price
	/// are equal as enum values.
	/// </summary>
	public enum iapKrPrice
	{
		gameSpeedUp = 5000,
		cfRewardUp = 5000,
		characterPackage1 = 10000,
		characterPackage2 = 30000,
		characterPackage3 = 100000,
		/// <summary>
		/// characterPackage3_1 sits after characterPackage3 but is cheaper; code comparing these
		/// values gets price order, not list order.
		/// </summary>
		characterPackage3_1 = 80000,
		cash1 = 5000,
		cash2 = 10000, 
		cash3 = 30000,
		cash4 = 100000,
		indieBook = 30000,
		driftingBook = 30000,
		fixedCharge = 1000,
		gameSpeedUpExtend = 9000
	}

	/// <summary>
	/// gold is pinned to 0 and the rest count up, so inserting a member in the middle shifts every
	/// value after it.
	/// </summary>
	public enum payType {
		gold = 0,
		cash,
		mapae,
		mileage,
		soulStone,
		jungsu,
		exp,
		cfBoost,
		eventType,
		highMapae
	}
	
	public enum eventType {
		none = 0,
		halloween2017,
		christmas2017,
		firstSnow2017,
		event2018
	}

	/// <summary>
	/// ivSize is 32 wherever this constant is used.
	/// </summary>
	public const int ivSize = 32;
    public const string ralvarenKey = "1234";
	public static eventType gameEventType;
	public static bool cheVer;
	public static bool DHVer;

	#region public,static 변수
	// client 버전
	public static string clientVer = "1.0.64";
	
	// client 숫자 버전 1.0.13일시 130
	public static int clientVerNum = 220;

	// email
	public static string email = "support@studio.example";
	
	// 게임 언어 설정 값
	public static  languageType gameLanguageType = languageType.kr;
	
	// iap 인앱 스토어 종류
	public static MadIAP.StoreType madIapStoreType = MadIAP.StoreType.GOOGLE;

	// 클라이언트 종류
	public static string clientType = "gpg.";

	// 리뷰 URL
	public static string reviewUrl = "market://details?id=com.synorio.cartoon";

	// DBMgr에서 DB에 보내줄 결제 해시 값(원스토어는 sdk 외에 별도로 인앱 결제 완료 체크아웃 해줘야함)
	public static string payStr = string.Empty;
	
	// 결제 시 DB에 정보를 저장해줄 결제 정보 문자열
	public static string storeType = "gpg";
	
	// 원스토어 테스트 버전 여부
	public static bool oneStoreTestVer = true;

	// json 체크용 URL
	public static string jsonCheckURL = "https://notice.example/serviceNotice/notice.json";

	/// <summary>
	/// 게임 속도
	/// </summary>
	// 게임 속도 설정
	public static int gameOriginSpeed = 1;

	// 9000원 결제시 몇배 게임 스피드가 올라가는지 정의
	public static int    gameSpeed = 2;


	#region 시간관련 기본 값
	// 하루시간(초) - 이벤트 종료 시간을 설정하기 위함(현재시간추가 하기 때문에 하루만 설정해준다)
	public static int eventTimeDay = 86400;

	// 서버에 접속하기 위한 시간
	public static int dataLoadCoolTime = 3600;

	//24시간
	public static int dayTime24Hour = 86400;
	#endregion

	#region cf 기본값
	// cf 값 보상 기본 값은 1
	public static int cfBufOriginValue = 1;
	
	// 결제 시 올라가는 cf
	public static int cfBufValue = 2;
	#endregion
	
	#region 소환 게이지 관련 기본 값
	// 몬스터 소환
	// 소환 게이지 충전 쿨타임, 스킬 포인트 충전 쿨타임(초)
	public static int    summonCoolTime = 300;
	
	// 출발지에서 목적지까지 가는 시간(초), 공격 전까지 방해받지 않고 기다려야하는 시간
	public static int    summonTime = 30;
	
	// 가고일 타워 스킬
	public static int    gargoyleEndCoolTime = 300;
	#endregion

	#region cf부스트, 보물상자 총 개미  관련 기본값
	// 현재 사용하지는 않음, 현 위치에 ~번 터치했을시 ~번 터치를 몇 배로 늘려줄지 하는 부스트 부분 현재 사용 하지는 않음
	public static int    cfBoostCount = 100;
	
	// 보물 상자가 사라지는 시간
	public static int    warningTime = 35;
	
	// 보물 상자 몇 라운드 후 업그레이드
	public static int    warningUpgradeTime = 14;
	
	// 보물 상자 공격 모션 후 공격 시작시간
	public static float  warningAttackDelay = 3f;
	
	// 보물 상자 업그레이드 시 증가 데미지 값
	public static float  warningUpgradeDamageValue = 10;
	#endregion

	#region 스킬관련 체력관련 스피드관련  정보 관련 기본값
	// 코스튬 스킬 추가 데미지 퍼센티지
	public static float  costumSkillAddDamage = 1.1f;

	// stage가 prevStageCount의 배수시 몬스터 강화
	public static int    prevStageCount = 10;

	// 게임 사운드
	public static float  soundVolume = 0.7f;
	
	// speechBubble 나올 확률
	public static int    speechBubbleRate = 25;
	
	// 말풍선 유지 시간
	public static float  speechBubbleTime = 3f;
	
	// 장비 착용 시 풍선 나오는 시간
	public static float  speechBubbleZenTime = 10;
	#endregion
	
	#region 스킬창 관련된 값
	/// <summary>
	/// Fever runs from 0 up to feverMax; the step thresholds below must stay ascending and under
	/// this cap, or a step can never be reached.
	/// </summary>
	public static float feverMax = 1000;
	/// <summary>
	/// Each tap adds oneTouchValue, so an empty gauge needs 1000 / 50 = 20 taps to fill with no
	/// decay.
	/// </summary>
	public static float oneTouchValue = 50;
	public static float timeDropValue = 8;
	public static float oneStepValue = 200;
	public static float twoStepValue = 500;
	public static float threeStepValue = 800;
	public static float fourStepValue = 980;
	/// <summary>
	/// The attack bonus per step rises with the step: 10, 15, 20, then 30 at step four.
	/// </summary>
	public static float oneStepAttackPer = 10f;
	public static float twoStepAttackPer = 15f;
	public static float threeStepAttackPer = 20f;
	public static float fourStepAttackPer = 30f;
	public static float feverCostumAddPer = 5;
 	/// <summary>
 	/// feverValue and the two step fields are runtime state, not defaults, and start at 0.
 	/// </summary>
 	public static float feverValue;
	public static int feverCurrentStep;
	public static int feverPrevStep;
	#endregion
	
	#region 각종 레벨 제한 값
	// 장비 레벨업 최대 레벨
	public static int    equipMaxLevel = 5;
	
	// 스테이지 최대 치
	public static int    maxStageCount = 100;
	#endregion

	#region 디버포 시간 설정 값
	// 현재는 적용되지 않음 독 same 시간
	public static float  debuffTime = 5f;
	
	// 보스 same 시간(데미지 500% 추가)
	public static float  bossDebuffTime = 1f;
	#endregion

	#region 캐릭터 레벨, 캐릭터 다시 죽었다 살아나는 시간, 캐릭터 최대 부활 횟수, 자동 전투 클릭 속도 등등 설정 값
	// 캐릭터 레벨 업 추가
	public static float    fellowGradeUpValue = 10f;
	
	// 캐릭터 부활 시간
	public static float    fellowReZenTime = 5f;
	
	// 캐릭터 최대 부활 횟수
	public static int    fellowMaxCombat = 4;
	
	// 자동 전투 최대 클릭 속도
	public static float    autoGameClickSpeed = 0.62f;
	#endregion
	
	#region 성자 의식 관련
	// 성자 의식 보상 정정
	public static int    saintRewardJungsu = 10;
	
	// 성자 의식 보상 캐쉬
	public static int    saintRewardCash = 50;
	#endregion

	// title scene인지 여부
	public static bool    mainTitleScene = true;
	
	// 카메라 사이즈 옵션 8 : 9, 7 : 8
	public static string     cameraSizeOption = "cameraSize";

	// speech bubble on off
	public static bool		optionSpeechOn = true;

	// damage effect on off
	public static bool		optionDamageEffectOn = true;

	// media on off option
	public static string 	musicOption = "musicOpt";

	// sound on off option
	public static string		soundOption = "soundOpt";

	// 캐릭터 정렬 타입
	public static string fellowSort = "fellowSort";
	
	// 유물 정렬 타입
	public static string relicSort = "relicSort";
	
	// facebook 로그인 유무
	public static string fbLogin = "fbLogin";
	
	// gamecenter 로그인 유무
	public static string gcLogin = "gcLogin";
	
	// 구글 플레이 로그인 유무
	public static string gpgLogin = "gpgLogin";
	
	// speech bubble 활성화 on off
	public static string speechOnOff = "speechOnOff";
	
	// damage effect 활성화 on off
	public static string damageOnOff = "damageOnOff";
	
	// 게임 언어
	public static string language = "language";
	
	// 자동 스킬 사용 on off
	public static string autoSkillOnOff = "autoSkillOnOff";

	/// <summary>
	/// Runtime flag, starts false.
	/// </summary>
	public static bool   loadGusetID = false;

	#endregion
		
	#region 캐릭터 상태 보관 구조체
	// 캐릭터 상태 보관 구조체
	public struct characterState {
		/// <summary>
		/// hp, damage and skillDamage use numUnitAlphabet so they can exceed int range like gold
		/// does.
		/// </summary>
		public numUnitAlphabet hp;					// HP
		public numUnitAlphabet damage;				// 공격력
		public numUnitAlphabet skillDamage;			// 스킬 데미지
        public float attackSpeed;					// 공격속도 1 = 공격속도 1초
        public float skillChance;					// 스킬 확률
        public float skillCoolTime;					// 스킬 쿨타임
        public float critical;						// 치명타
        public float deadly;						// 필살기
        public float evasion;						// 회피율
        public float moveSpeed;						// 이동 속도
        public float attackRange;					// 공격 범위
        public int   skillType;                     // 스킬 종류
        public int   grade;                            // 캐릭터 등급        
        public int   upgradeValue;                   // 1업시 증가 되는 값
        public float attackOnDelay;					// 공격전 대기 시간 (motion 상 벌어지는 부분까지 텀)
        public float skillAttackOnDelay;                // 스킬 발동 까지 걸리는 모션 시간
	};
	#endregion
	
	#region get languageType
	// language type 반환
	public static string getLanguage(){

		switch (gameLanguageType) {
		case languageType.kr:
			return "kr";
		case languageType.en:
			return "en";
		case languageType.jp:
			return "jp";
		case languageType.tw:
			return "tw";
		case languageType.cn:
			return "cn";
		case languageType.es:
			return "es";
		case languageType.de:
			return "de";
		case languageType.id:
			return "id";
		case languageType.fr:
			return "fr";
		default:
			return "kr";
		}
	}
	#endregion
}
