using System.Collections.Generic;
using UnityEngine;
using System.Text.RegularExpressions;

/// <summary>
/// Gold is kept as base-1000 digits: goldList[0] holds the lowest three digits and each higher
/// index is the next group. Index 0 is shown with letter A, index 1 with B, and so on.
/// </summary>
public class goldManager : MonoBehaviour {

	// 싱글턴 처리
	public static goldManager instance;

	/// <summary>
	/// The last instance to wake replaces any earlier one.
	/// </summary>
	void Awake() {
		instance = this;
	}

	List<int> goldList = new List<int>();
	// Use this for initialization
	void Start () {

	}
	
	// Update is called once per frame
	void Update () {
	}
	
	// DB에서 받은 문자열 이용해서 저장
	public void setDBLoadGold(string goldStr){
		goldList.Clear();
		string childStr = string.Empty;
		
		int strLen = goldStr.Length;
		int start = 0;
		int selectNum = 0;
		
		while(true){
			start = strLen-3;
			if(start < 0){
				// Fewer than three characters are left; start now holds how many, and if none are
				// left, every group is already stored.
				start += 3;
				if(start <= 0)
					break;
				
				childStr = goldStr.Substring( 0, start );
				selectNum = int.Parse(childStr);
				goldList.Add(selectNum);
				break;
			}
			else{
				childStr = goldStr.Substring( start, 3);
				selectNum = int.Parse(childStr);
				goldList.Add(selectNum);
				strLen 	= start;
			}
		}
	}
	
	// 현재 리스트를 이용해서 db에 저장해줄 문자열을 만든다
	public string getDBSaveGold(){
		// An empty list saves as "0". Otherwise each group is zero-padded to three digits, highest
		// first, so [567, 234, 1] becomes "001234567".
		string gold = "0";
		int count = goldList.Count;
		if( count > 0 ){
			gold = string.Empty;
			for(int i = count-1; i >= 0; --i ){
				gold += string.Format("{0:000}", goldList[i]);
			}
		}
		
		return gold;
	}
	
	// 현재 멤버 변수 정보 가지고 문자열 만들어준다
	public string getUserGoldStr(){
		string gold = string.Empty;
		string name = string.Empty;
		int listCount = 0;
		int dotInt = 0;
	    char cToLetter;
		
		// listCount is the index of the highest group, and that index picks the unit letter.
		listCount = goldList.Count-1;
			
		// 2자리 체크
		if ( listCount < 0 ){
			// An empty list returns an empty string.
			return gold;
		}
		// Indices up to 25 get one letter; from 26 on a leading letter is added. For example,
		// index 26 gives "AA" and index 27 "AB".
		if( listCount >= 26 ) {
			dotInt = listCount / 26;
			if(dotInt > 26 ){
				cToLetter = (char)( (dotInt%26)+65);		// 65 = A
				name += cToLetter.ToString();
			}

	   		cToLetter = (char)( (listCount/26-1)+65);		// 65 = A
			name += cToLetter.ToString();
		}

   		cToLetter = (char)( (listCount%26)+65);		// 65 = A
   		name += cToLetter.ToString();
		
		// Shows the top group and one digit of the group below. Example: [567, 234, 1] becomes
		// "1.2C". If the group below is under 100, its first digit is shown as 0.
		if( listCount > 0 ) {
			string checkStr = goldList[listCount-1].ToString();
			if(goldList[listCount-1] >= 100){
				gold = goldList[listCount].ToString() + "."+checkStr.Substring(0,1) + name;
			}else{
				gold = goldList[listCount].ToString() +".0"+ name;
			}
		}
		else {
			gold = goldList[listCount].ToString() +".0"+ name;
		}
		
		return gold;
	}
	
	// 진법 체크
	int getSearchIndex(string unitStr){
		char cToLetter;
		int upgradeValue = 0;
		int unitStrLen = unitStr.Length;
		
		// 진법(자릿수) 체크
		if(unitStrLen >= 1){
			string strToVal = unitStr.Substring(unitStrLen-1,1);
			cToLetter = char.Parse( strToVal);
			upgradeValue = cToLetter - 65;
		}
		if(unitStrLen >= 2){
			string strToVal = unitStr.Substring(unitStrLen-2,1);
			cToLetter = char.Parse( strToVal);
			upgradeValue += ((cToLetter-65)+1) * 26;
		}
		if(unitStrLen >= 3){
			string strToVal = unitStr.Substring(unitStrLen-3,1);
			cToLetter = char.Parse( strToVal);
			upgradeValue += ((cToLetter-65)+1) * 26 * 26;
		}
		return upgradeValue;
	}
	
	// Gold 증가 처리 재귀 함수
	void goldplusCheck(int resultNum, int index){
		//리스트 범위가 벗어나 있다면
		int tempNum = 0;
		int nextResultNum = 0;
		
		if (resultNum >= 1000000) {
			int val = resultNum/1000000;
			
			//현재 최고단위의 리스트가 아니라 그 다음 리스트가 존재하지 않을 경우
			if(goldList.Count <= (index+1)){
				tempNum = 0;	//0 -> 75 : 75
			}else{
				//현재 최고단위의 리스트가 아니라 그 다음 리스트가 존재할 경우
				tempNum = goldList[index+1];
			}
				
			//위 리스트에 값을 넣어줌
			nextResultNum = tempNum+val;
			
			//넣어진 위의 리스트의 값이 100만이 넘었을 경우 한번더 계산 or 역으로 재귀 호출
			goldplusCheck(nextResultNum*1000, (index+1));
			
			//넣어진 위의 리스트의 값이 100만이 안넘었을 경우 
			//리스트가 없을 경우
			if(goldList.Count <= (index+1))
				goldList.Add(nextResultNum%1000);

			else goldList[index+1] = nextResultNum%1000;
		}
	}

	// goldPlus
	public string goldPlus(string gold){
		string numUnitAlphabetStr = Regex.Replace(gold, @"[0-9|.| ]", string.Empty);
		string dotStr = Regex.Replace(gold, @"[A-Z|.| ]", string.Empty);
		string clearStr = Regex.Replace(gold, @"[0-9|A-Z| ]", string.Empty);

		// 단순 수치를 추가하는 경우가 생길 시에 뒀던 0을 붙여줌 ex) 3A -> 3A0
		if( clearStr.Length == 0 )
			dotStr += "0";

		int upgradeValue = getSearchIndex(numUnitAlphabetStr);

		//현재 진법(위치)의 private 리스트 값을 백의 자리, 십의 자리 위치로 이동
		int goldPlusResultNum = 0;
		int unitNum = 0;
		
		if(upgradeValue==0){
			// Index 0 is the lowest group, so there is no group below it to combine with; an empty
			// balance gets its first group here.
			if(goldList.Count == 0)
				goldList.Add(0);
			goldPlusResultNum = goldList[upgradeValue]*1000;		// *1000 = 남아 있는 천단위 값을 백, 십 단위 자리로 옮김
			
			//addInt.ToString()을 더해주면 123 컨버팅 하는 문제가 있다(104가 됨)
			unitNum = int.Parse(dotStr)*100;					// *100 = 입력된 수치를 1000단위로 변경
		}else{
			// 현재 진법(위치)까지 리스트가 없다면 0으로 채워줌
			if(goldList.Count <= upgradeValue){
				int addCount = upgradeValue - goldList.Count + 1;
				for(int i = 0; i < addCount; ++i)
					goldList.Add(0);
			}

			// Combines the target group and the one below it into a six-digit window, so the added
			// amount lands with its decimal in the lower group.
			goldPlusResultNum = goldList[upgradeValue]*1000 + goldList[upgradeValue-1];
			unitNum = int.Parse(dotStr)*100;
		}

		int resultNum = goldPlusResultNum + unitNum;

		goldplusCheck(resultNum, upgradeValue);
		
		//resultNum의 1000단위를 100 단위 리스트에, 100단위 값을 10 단위 리스트에 넣음
		int upperGroup = (resultNum/1000)%1000;
		int lowerGroup = resultNum%1000;
		
		//현재 진법(위치)의 값은 1000미만의 값 -> Ex : 75
		goldList[upgradeValue] = upperGroup;
		
		//이전 리스트에 resultNum%1000 (100단위 값) 삽입  -> Ex : 75->323 : 323
		if(upgradeValue > 0)
			goldList[upgradeValue-1] = lowerGroup;
		
		//현재 리스트를 이용해서 하나의 문자열 만들고 리턴해줌
		return getUserGoldStr();
	}
	
	// Gold 감소 처리 재귀 함수 -> 전에 리스트에서 값을 빼서 활용해야될 일이 변수 <-> 그래서 재귀 함수 처리에 문제가 생김
	bool goldMinusCheck(int resultNum, int index, int val){
		int minusTempNum = 0;
		int nextResultNum = 0;
		
		//1000단위에서 계산될 값(prevValue)이 마이너스 값일 경우
		if (resultNum < 0) {
			//다음 리스트가 없을 경우
			if(goldList.Count <= (index+1))
				return false;
			
			//현재 진법(위치)의 값 + 현재 진법(위치)의 이전 값
			if(index==0)
				minusTempNum = goldList[index+1]*1000000 + goldList[index]*1000;		// 1000단위인 경우
			else
				minusTempNum = goldList[index+1]*1000000 + goldList[index]*1000 + goldList[index-1];	// 두 리스트를 지원하지 않는 천단위 처리
			
			//다음의 결과값
			int temp = minusTempNum-val;
			
			//현재 진법(위치)의 결과값(resultNum) 구함 가장 자리의 뺄셈 중요!
			nextResultNum = temp/1000;
			
			//resultNum의 값을 이용해서 다음 진법(위치)의 결과값이 마이너스 일 경우 한번 더 진행
			if (goldMinusCheck(temp, (index+1), 1000) == false)
				return false;
			
			//방어코드, 없을 수가 없는데.. 꼭 하나가 발생한다 재귀문과 관련된 무언가가
			if(goldList.Count <= (index+1))
				return false;
			
			//결과값이 마이너스일 경우 현재 진법(위치)의 값 (결과값은 1000단위 100단위, 10단위를 다 가짐
			if(temp < 0){
				//현재 진법(위치)의 값 (결과값은 1000단위 100단위, 10단위를 다 가짐)
				nextResultNum = (temp + 1000000)/1000;
				goldList[index] = nextResultNum;
			}
			else{
				//현재 진법위치의 리스트에 저장
				goldList[index] = nextResultNum%1000;
				goldList[index+1] = goldList[index+1]-1;
				
				//현재 리스트가 마지막일 경우 (-처리해줄 1개가 위치가 낮아지면서 리스트에서 삭제)
				if(goldList.Count-1 == (index+1)){
					//이용에 남은 값이 없을 경우 리스트에서 정리해준다
					if(goldList[index+1] <= 0)
						goldList.RemoveAt(index+1);
				}
			}	
		}
		return true;
	}
	
	/// <summary>
	/// Same input format as goldPlus. Returns an empty string when the balance is too small, and
	/// the caller must treat that as a failed spend.
	/// </summary>
	public string goldMinus(string gold){
		string valueStr = Regex.Replace(gold, @"[0-9|.]", string.Empty);
		string dotStr = Regex.Replace(gold, @"[A-Z|.]", string.Empty);
		string clearStr = Regex.Replace	(gold, @"[0-9|A-Z]", string.Empty);

        if (clearStr.Length == 0)
            dotStr += "0";

		int listIndex = getSearchIndex(valueStr); //2 : 			c자리

		int minusNum = 0;
		// Tenths times 100 gives the same thousandths scale as in goldPlus.
		int amount = int.Parse(dotStr) * 100;

		// Two or more units above the top group are more than the balance holds; the group of the
		// next unit up is not there yet and reads as 0.
		if (goldList.Count < listIndex)
			return string.Empty;
		int topNum = goldList.Count > listIndex ? goldList [listIndex] : 0;

		//1000단위 리스트 remainder value 계산
		if (listIndex == 0) {
			minusNum = topNum * 1000;
		} else {
			minusNum = topNum * 1000 + goldList [listIndex - 1];
		}

        int resultNum = minusNum - amount;

		if (goldMinusCheck (resultNum, listIndex, amount) == false)
			return string.Empty;

		int upperGroup = (resultNum / 1000) % 1000;
		// A borrow adds a multiple of 1000000, so the lower group is resultNum modulo 1000, kept positive.
		int lowerGroup = (resultNum % 1000 + 1000) % 1000;
		
		//현재 진법(위치)에 남은 값 삽입
		if(resultNum >= 0 && goldList.Count > listIndex)
			goldList[listIndex] = upperGroup;

		//첫번째 리스트에 백의 자리 값 삽입
		if(listIndex > 0)
			goldList[listIndex-1] = lowerGroup;

		//현재 리스트를 이용해서 하나의 문자열 만들고 리턴해줌

		return getUserGoldStr();
	}
}
